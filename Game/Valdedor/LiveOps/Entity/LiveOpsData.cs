using System.Collections.Generic;
using System.Text.Json;

namespace Valdedor.LiveOps.Entity
{
    /// <summary>
    /// An event from the live-ops server: its id and its packages.
    /// </summary>
    public class LiveOpsData
    {
        public string EventId { get; set; }

        public List<LiveOpsPackageData> LiveOpsPackageDataList { get; set; }

        /// <summary>
        /// Reads the "data" object of a server reply: event_id and packages.
        /// </summary>
        public static LiveOpsData Create(JsonElement data)
        {
            LiveOpsData liveOpsData = new LiveOpsData();
            liveOpsData.EventId = data.GetProperty("event_id").GetString();
            liveOpsData.LiveOpsPackageDataList = new List<LiveOpsPackageData>();
            foreach (JsonElement package in data.GetProperty("packages").EnumerateArray())
            {
                liveOpsData.LiveOpsPackageDataList.Add(LiveOpsPackageData.Create(package));
            }
            return liveOpsData;
        }
    }
}
