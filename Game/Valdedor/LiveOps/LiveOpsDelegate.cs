/*
 * Routes the results of live-ops requests to one callback per event type. Callers register a
 * callback with the matching setter, and OnResult picks the callback for the given type and calls
 * it with the status and data. Each setter replaces the earlier callback instead of adding to it,
 * so only the last registration for a type is called. A result whose type has no callback, or is
 * none of the three, is dropped without notice.
 */
using Valdedor.LiveOps.Entity;

namespace Valdedor.LiveOps
{
    /// <summary>
    /// Holds the result callbacks, one per event type, and hands each request's results to them.
    /// </summary>
    public static class LiveOpsDelegate
    {
        public delegate void LiveOpsResultDelegate(LiveOpsConstants.Event status, LiveOpsData data);

        /// <summary>
        /// Each field stays null until set; setting it to null again stops that type's results from
        /// being delivered.
        /// </summary>
        private static LiveOpsResultDelegate normalDelegate;
        private static LiveOpsResultDelegate permanentDelegate;
        private static LiveOpsResultDelegate vipDelegate;

        public static void SetNormalDelegate(LiveOpsResultDelegate callback)
        {
            normalDelegate = callback;
        }

        public static void SetPermanentDelegate(LiveOpsResultDelegate callback)
        {
            permanentDelegate = callback;
        }

        public static void SetVipDelegate(LiveOpsResultDelegate callback)
        {
            vipDelegate = callback;
        }

        public static void OnResult(LiveOpsConstants.EventType eventType, LiveOpsConstants.Event status, LiveOpsData data)
        {
            LiveOpsResultDelegate callback = null;
            switch (eventType)
            {
                case LiveOpsConstants.EventType.normal:
                    callback = normalDelegate;
                    break;
                case LiveOpsConstants.EventType.permanent:
                    callback = permanentDelegate;
                    break;
                case LiveOpsConstants.EventType.vip:
                    callback = vipDelegate;
                    break;
            }
            if (callback != null)
            {
                callback(status, data);
            }
        }
    }
}
