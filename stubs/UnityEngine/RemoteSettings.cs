// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Remote values come from SetValue (the host or a test) instead of a server.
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

        public static void ForceUpdate() => Updated?.Invoke();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue;
        public static bool GetBool(string key, bool defaultValue = false) => values.TryGetValue(key, out object v) ? Convert.ToBoolean(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : defaultValue;

        internal static void ResetValues()
        {
            values.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var text = new System.Text.StringBuilder("Analytics.CustomEvent " + customEventName);
            if (eventData != null) foreach (var pair in eventData) text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            Debug.Log(text.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
