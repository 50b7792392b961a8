using System.Collections.Generic;
using Valdedor.LiveOps.Interface;

namespace Valdedor.LiveOps.Module.Network
{
    /// <summary>
    /// Sends click and buy reports to the live-ops server through the network module.
    /// </summary>
    public class AnalysisModule : IAnalysis
    {
        private INetwork network;

        public AnalysisModule(INetwork network)
        {
            this.network = network;
        }

        public void CustomEvent(string action, string eventId, string iapId, string requestId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["eventId"] = eventId;
            data["iapId"] = iapId;
            data[LiveOpsConstants.KEY_REQUEST_ID] = requestId;
            network.SendCustomEventData(action, data);
        }
    }
}
