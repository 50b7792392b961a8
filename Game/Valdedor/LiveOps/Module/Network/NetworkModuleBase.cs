/*
 * Base for transports: it keeps the config given to InitConfig, and its two send methods are empty
 * virtuals that do nothing unless a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valdedor.LiveOps.Module.Network
{
    public class NetworkModuleBase
    {
        private LiveOpsInitConfig _config;

        public LiveOpsInitConfig config
        {
            get
            {
                return _config;
            }
        }

        /// <summary>
        /// A null config returns false and keeps the config stored before.
        /// </summary>
        public virtual bool InitConfig(LiveOpsInitConfig config)
        {
            if (config==null)
            {
                return false;
            }
            _config = config;
            return true;
        }

        public virtual void RequestLiveOpsData(string actionApi, Dictionary<string, object> data)
        {
            
        }

        public virtual void SendCustomEventData(string actionApi, Dictionary<string, object> data)
        {
            
        }
    }
}
