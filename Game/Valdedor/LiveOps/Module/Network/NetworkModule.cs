/*
 * Wraps a transport chosen from the config: Create builds the module, and Init picks the HTTP
 * implementation when the config's network type name contains "Http". Both send methods forward to
 * that transport, so when no type matches they do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valdedor.LiveOps.Interface;
using Valdedor.LiveOps.Module.Network.HttpLib;

namespace Valdedor.LiveOps.Module.Network
{
    public class NetworkModule : INetwork
    {
        private NetworkModuleBase networkApi;

        public void RequestLiveOpsData(string actionApi, Dictionary<string, object> data)
        {
            if (networkApi != null)
            {
                networkApi.RequestLiveOpsData(actionApi, data);
            }
        }

        public void SendCustomEventData(string actionApi, Dictionary<string, object> data)
        {
            if (networkApi != null)
            {
                networkApi.SendCustomEventData(actionApi, data);
            }
        }


        public bool Init(LiveOpsInitConfig config)
        {
            if (config == null)
            {
                return false;
            }


            // Matches on the enum value's name text, and Init still returns true when nothing
            // matches, leaving networkApi null.
            if (config.networkType.ToString().Contains("Http"))
            {
                networkApi = NetworkModuleHttp.Create(config);
            }

            return true;
        }

        /// <summary>
        /// Returns null only when Init fails, which happens for a null config.
        /// </summary>
        public static NetworkModule Create(LiveOpsInitConfig config)
        {
            NetworkModule module = new NetworkModule();
            if (module.Init(config))
            {
                return module;
            }

            return null;
        }
    }
}
