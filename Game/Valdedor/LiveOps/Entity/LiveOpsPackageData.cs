using System.Collections.Generic;
using System.Text.Json;

namespace Valdedor.LiveOps.Entity
{
    /// <summary>
    /// A package (gift) of an event: the game's product id and its rewards.
    /// </summary>
    public class LiveOpsPackageData
    {
        public enum GITFTYPE
        {
            T_single,
            T_double,
            T_triple,
        }

        public string GameProductId { get; set; }

        public List<LiveOpsRewardData> RewardDataList { get; set; }

        /// <summary>
        /// Reads game_product_id and the rewards (each an object of item_key, item_type, item_count).
        /// </summary>
        public static LiveOpsPackageData Create(JsonElement package)
        {
            LiveOpsPackageData packageData = new LiveOpsPackageData();
            packageData.GameProductId = package.GetProperty("game_product_id").GetString();
            packageData.RewardDataList = new List<LiveOpsRewardData>();
            foreach (JsonElement reward in package.GetProperty("rewards").EnumerateArray())
            {
                Dictionary<string, object> fields = new Dictionary<string, object>();
                foreach (JsonProperty field in reward.EnumerateObject())
                {
                    fields[field.Name] = field.Value.ToString();
                }
                packageData.RewardDataList.Add(LiveOpsRewardData.Create(fields));
            }
            return packageData;
        }
    }
}
