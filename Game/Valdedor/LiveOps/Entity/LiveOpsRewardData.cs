/*
 * Holds one reward entry of a live-ops offer and builds it from a dictionary of loosely typed
 * values keyed by string. Create turns away null input and passes the rest to Init. Init reads
 * only the item key, type and count. The id, name, description, tier and price keep their defaults
 * unless a caller sets them through the properties afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Valdedor.LiveOps.Entity
{
    public class LiveOpsRewardData
    {
        private string _rewardId;
        private string _rewardKey;
        private string _rewardName;
        private string _rewardDesc;
        private float _price;
        private string _tier;
        private string _rewardTypeStr;
        private float _rewardCount;


        public LiveOpsRewardData() { }
        /// <summary>
        /// 物品ID
        /// </summary>
        public string RewardId
        {
            get { return _rewardId; }
            set { _rewardId = value; }
        }
        /// <summary>
        /// 物品key
        /// </summary>
        public string RewardKey
        {
            get { return _rewardKey; }
            set { _rewardKey = value; }
        }
        /// <summary>
        /// 物品名称
        /// </summary>
        public string RewardName
        {
            get { return _rewardName; }
            set { _rewardName = value; }
        }
        /// <summary>
        /// 物品描述
        /// </summary>
        public string RewardDesc
        {
            get { return _rewardDesc; }
            set { _rewardDesc = value; }
        }
        /// <summary>
        /// 物品类型枚举值
        /// </summary>
        public string RewardTypeStr
        {
            get { return _rewardTypeStr; }
            set { _rewardTypeStr = value; }
        }
        /// <summary>
        /// 推荐等级
        /// </summary>
        public string Tier
        {
            get { return _tier; }
            set { _tier = value; }
        }

        /// <summary>
        /// 需金币
        /// </summary>
        public float Price
        {
            get { return _price; }
            set { _price = value; }
        }

        /// <summary>
        /// 物品数量
        /// </summary>
        public float RewardCount
        {
            get { return _rewardCount; }
            set { _rewardCount = value; }
        }
        /// <summary>
        /// Expects a Dictionary&lt;string, object&gt;. Any other type makes the cast throw
        /// InvalidCastException, while null returns false. A missing key leaves its property
        /// unchanged.
        /// </summary>
        public bool Init(System.Object data)
        {
            Dictionary<string, System.Object> fields = (Dictionary<string, System.Object>)data;
            if (fields == null) return false;

            if (fields.ContainsKey("item_key"))
            {
                // A key that is present but holds a null value throws here, because ToString is
                // called without a check.
                RewardKey = fields["item_key"].ToString();
            }

            if (fields.ContainsKey("item_type"))
            {
                RewardTypeStr = fields["item_type"].ToString();
            }

            // The count is reset before parsing, so a missing or unusable item_count gives 0
            // rather than an earlier value. For example, if GetNumberStr returns "5", RewardCount
            // becomes 5; if it returns an empty string, RewardCount stays 0.
            RewardCount = 0;
            if (fields.ContainsKey("item_count"))
            {
                string countText = fields["item_count"].ToString();
                countText = LiveOpsUtils.GetNumberStr(countText);
                if (!string.IsNullOrEmpty(countText))
                {
                    // float.Parse uses the current culture and throws FormatException on text that
                    // is not a number, and Init does not catch it.
                    RewardCount = float.Parse(countText);
                }
            }

            return true;
        }

        /// <summary>
        /// 创建数据对象
        /// </summary>
        public static LiveOpsRewardData Create(System.Object data)
        {
            // Null data is rejected before Init runs, so the caller gets null instead of an
            // exception.
            if (data == null) return null;

            LiveOpsRewardData rewardData = new LiveOpsRewardData();
            if (rewardData.Init(data))
            {
                return rewardData;
            }
            else
            {
                return null;
            }
        }

    }
}
