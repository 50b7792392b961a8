/*
 * Shared entry point for the live-ops features, created lazily through Instance, holding a network
 * module and an analysis module built together from one config. Event data requests go to the
 * network module as an action constant plus an optional payload, and IAP click and buy tracking go
 * to the analysis module, which shares that network module. InitWithConfig must run first, because
 * every request and tracking call does nothing while the modules are still null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valdedor.LiveOps.Interface;
using Valdedor.LiveOps.Module.Network;

namespace Valdedor.LiveOps
{
    public class LiveOpsSDK
    {
        private INetwork networkModule;
        private IAnalysis analysisModule;

        /// <summary>
        /// Created on the first read of Instance and then reused for every later read.
        /// </summary>
        private static LiveOpsSDK instance = null;

        public LiveOpsSDK()
        {
            
        }
        public static LiveOpsSDK Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LiveOpsSDK();
                }
                return instance;
            }
        }

        public INetwork NetworkModule
        {
            get
            {
                return networkModule;
            }
        }

        public IAnalysis AnalysisModule
        {
            get
            {
                return analysisModule;
            }
        }

        /// <summary>
        /// A null config returns early and keeps any modules from an earlier call; otherwise both
        /// modules are replaced, and the new analysis module is given the new network module.
        /// </summary>
        public void InitWithConfig(LiveOpsInitConfig config)
        {
            if (config==null)
            {
                return;
            }

           networkModule = Valdedor.LiveOps.Module.Network.NetworkModule.Create(config);
           analysisModule = new AnalysisModule(networkModule);
        }

        public void RequestNormalEventData()
        {
            if (networkModule != null)
            {
                networkModule.RequestLiveOpsData(LiveOpsConstants.ACTION_API_GET_ACTIVE_EVENT, null);
            }
        }

        public void RequesPermanentEventData()
        {
            if (networkModule != null)
            {
                networkModule.RequestLiveOpsData(LiveOpsConstants.ACTION_API_GET_PERMANENT_EVENT, null);
            }
        }

        /// <summary>
        /// With bRound the total is rounded up to a whole amount, so 12.01 is sent as 13; otherwise
        /// it goes through whole cents, so 9.996 becomes 999.6, rounds to 1000 cents and is sent as
        /// 10.
        /// </summary>
        public void RequestVipEventData(float totalMoney, bool bRound=false)
        {
            if (networkModule != null)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                if (bRound)
                {
                    // The value stored here is a double, while the other branch stores a float.
                    data[LiveOpsConstants.SEND_DATA_VIP_TOTAL_MONEY] = Math.Ceiling(totalMoney);
                }
                else
                {
                    int cents = (int)(Math.Round(totalMoney * 100));
                    data[LiveOpsConstants.SEND_DATA_VIP_TOTAL_MONEY] = (float)(Math.Round(cents / 100.0, 2));
                }
                networkModule.RequestLiveOpsData(LiveOpsConstants.ACTION_API_GET_VIP_EVENT, data);
            }
        }

        /// <summary>
        /// requestId is "1" when the caller gives none.
        /// </summary>
        public void LiveOpsIAPClickEvent(string eventId, string iapId, string requestId = "1")
        {
            if(analysisModule!=null)
            {
                analysisModule.CustomEvent(LiveOpsConstants.ACTION_API_CLICK_EVENT, eventId, iapId, requestId);
            }
        }

        public void LiveOpsIAPBuyEvent(string eventId, string iapId, string requestId = "1")
        {
            if (analysisModule != null)
            {
                analysisModule.CustomEvent(LiveOpsConstants.ACTION_API_BUY_EVENT, eventId, iapId, requestId);
            }
        }

        /// <summary>
        /// The callback is stored statically on LiveOpsDelegate rather than on this instance.
        /// </summary>
        public void SetNormalDelegate(LiveOpsDelegate.LiveOpsResultDelegate callback)
        {
            LiveOpsDelegate.SetNormalDelegate(callback);
        }

        public void SetPermanentDelegate(LiveOpsDelegate.LiveOpsResultDelegate callback)
        {
            LiveOpsDelegate.SetPermanentDelegate(callback);
        }

        public void SetVipDelegate(LiveOpsDelegate.LiveOpsResultDelegate callback)
        {
            LiveOpsDelegate.SetVipDelegate(callback);
        }
    }
}
