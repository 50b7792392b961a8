/*
 * Gathers the result codes, response keys, API action names and enums shared by the live-ops code.
 */
using UnityEngine;

namespace Valdedor.LiveOps
{
    public class LiveOpsConstants
    {

        /// <summary>
        /// API请求结果的Code
        /// </summary>
        public const int RUSULT_CODE_SUCCESS = 0;
        public const int RUSULT_CODE_FAILED = 1;

        public const int RESILT_CODE_REMOVE_ANALYSIS_DATA = 97;

        /// <summary>
        /// Field names looked up in an API response: the result code, the payload and the request
        /// id.
        /// </summary>
        public const string KEY_CODE = "code";
        public const string KEY_DATA = "data";
        public const string KEY_REQUEST_ID = "requestId";



        /// <summary>
        /// 活动-API请求结果-code
        /// </summary>
        public enum Event
        {
            Successed = 0,
            Failed = 1,
            /// <summary>
            /// Waiting uses 1000, which lies outside the 0 to 999 range of the other codes in this
            /// enum.
            /// </summary>
            Waiting = 1000,

            GameIdError = 98,
            MethodNotExist = 99,

            NoActivity = 100,
            EmptyGoods = 101,

            UnknowsError = 999
        }


        public enum EventType
        {
            /// <summary>
            /// none is 0, so a default EventType value means no type.
            /// </summary>
            none = 0,
            normal = 1,
            permanent = 2,
            vip = 3,
        }

        public enum StorePlatform
        {
            Apple,
            Apple_US,
            GooglePlay,
            CN,
        }

        /// <summary>
        /// Action names sent to the server API. The three get actions line up with the normal,
        /// permanent and vip kinds in EventType.
        /// </summary>
        public const string ACTION_API_GET_PERMANENT_EVENT = "getPermanentEvent";           // 获取永久的商品
        public const string ACTION_API_GET_ACTIVE_EVENT = "getActiveEvent";                 // 获取活动商品
        public const string ACTION_API_GET_VIP_EVENT = "getVipEvent";                       // 获取会员商品
        public const string ACTION_API_CLICK_EVENT = "clickEvent";                          // 点击一个事件
        public const string ACTION_API_BUY_EVENT = "buyEvent";                              // 购买一个事件

        public const string SEND_DATA_VIP_TOTAL_MONEY = "totalMoney";


        /// <summary>
        /// __Internal is the library name Unity's DllImport uses for native code linked statically
        /// into the app, as on iOS.
        /// </summary>
        public const string LIB_NAME = "__Internal";

    }
}
