using System.Collections.Generic;

namespace Valdedor.LiveOps.Interface
{
    /// <summary>
    /// Transport to the live-ops server: event data requests and custom (analysis) events.
    /// </summary>
    public interface INetwork
    {
        void RequestLiveOpsData(string actionApi, Dictionary<string, object> data);

        void SendCustomEventData(string actionApi, Dictionary<string, object> data);
    }
}
