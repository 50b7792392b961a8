// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Remote values come from SetValue, which only the tests call, instead of a server.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static event UpdatedEventHandler Updated;

        public static void SetValue(string key, object value)
        {
            values[key] = value;
            Updated?.Invoke();
        }

        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue;

        internal static void ResetValues()
        {
            values.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Always returns Ok and only writes the event name and its pairs through Debug.Log; Unity
        /// sends the event to its analytics service and can return other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var text = new System.Text.StringBuilder("Analytics.CustomEvent " + customEventName);
            if (eventData != null) foreach (var pair in eventData) text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            Debug.Log(text.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
