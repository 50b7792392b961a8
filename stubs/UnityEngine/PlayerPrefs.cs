// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Values are kept in a JSON file (FilePath) so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string path = "playerprefs.json";
        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        public static string FilePath { get => path; set { path = value; store = null; } }

        static Store Values
        {
            get
            {
                if (store == null)
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) ?? new Store() : new Store();
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.strings.TryGetValue(key, out string v) ? v : defaultValue;

        /// <summary>
        /// Each set writes the whole file at once. Unity's PlayerPrefs keeps changes in memory
        /// until Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Values.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Values.strings[key] = value; Save(); }

        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Values, options));

        static void Remove(string key)
        {
            Values.ints.Remove(key);
            Values.floats.Remove(key);
            Values.strings.Remove(key);
        }
    }
}
