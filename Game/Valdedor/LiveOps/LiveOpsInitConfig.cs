using Valdedor.LiveOps.Module.Network;

namespace Valdedor.LiveOps
{
    /// <summary>
    /// Settings given to LiveOpsSDK.InitWithConfig; sent with every request to the live-ops server.
    /// </summary>
    public class LiveOpsInitConfig
    {
        public string AppKey;
        public string AppVersion;
        public string Country;
        public LiveOpsConstants.StorePlatform StorePlatform;
        public string Channel;
        public NetworkType networkType;
    }
}
