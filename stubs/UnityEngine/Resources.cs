// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Assets come from what the host registers, then from the data files under DataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();
        static string dataPath;
        static bool dataPathSearched;

        public static string DataPath
        {
            get
            {
                if (!dataPathSearched)
                {
                    dataPathSearched = true;
                    dataPath = Search(AppContext.BaseDirectory) ?? Search(Environment.CurrentDirectory);
                }
                return dataPath;
            }
            set { dataPath = value; dataPathSearched = true; loaded.Clear(); }
        }

        static string Search(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Game", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        static string Key(string path) => path.Trim('/').ToLowerInvariant();

        public static void Register(string path, Object asset) => registered[Key(path)] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Key(path);
            if (registered.TryGetValue(key, out Object asset))
            {
                Object match = As(asset, systemTypeInstance);
                if (match != null) return match;
            }
            TextAsset file = LoadFile(key);
            // The object is built straight from JSON, so neither Awake nor OnEnable runs, unlike
            // CreateInstance below; Unity calls OnEnable when it loads a ScriptableObject asset.
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                // A ScriptableObject asset's data file holds its fields as JSON; object fields name
                // the Resources path of the asset they point at.
                var so = (ScriptableObject)JsonSerializer.Deserialize(file.text, systemTypeInstance, assetJson);
                so.name = file.name;
                registered[key] = so;
                return so;
            }
            return As(file, systemTypeInstance);
        }

        static readonly JsonSerializerOptions assetJson = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter(), new AssetReference() }
        };

        class AssetReference : JsonConverterFactory
        {
            public override bool CanConvert(Type type) => typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
                (JsonConverter)Activator.CreateInstance(typeof(ByPath<>).MakeGenericType(type));

            class ByPath<T> : JsonConverter<T> where T : Object
            {
                public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => (T)Load(reader.GetString(), type);

                public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => throw new NotSupportedException();
            }
        }

        static Object As(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static TextAsset LoadFile(string key)
        {
            if (loaded.TryGetValue(key, out TextAsset cached) && cached != null) return cached;
            if (DataPath == null) return null;
            string folder = Path.GetDirectoryName(Path.Combine(DataPath, key));
            string file = Path.GetFileName(key);
            if (!Directory.Exists(folder)) folder = FindFolder(key);
            if (folder == null) return null;
            string found = Directory.GetFiles(folder).FirstOrDefault(f =>
                !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : loaded[key] = FromFile(found);
        }

        static string FindFolder(string key)
        {
            string folder = DataPath;
            string[] parts = key.Split('/');
            for (int i = 0; i < parts.Length - 1 && folder != null; i++)
                folder = Directory.GetDirectories(folder).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
            return folder;
        }

        static TextAsset FromFile(string file) => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = Key(path);
            string prefix = key.Length == 0 ? "" : key + "/";
            var found = new List<Object>();
            foreach (var pair in registered.Where(p => p.Key.StartsWith(prefix) || p.Key == key).OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                Object match = As(pair.Value, systemTypeInstance);
                if (match != null) found.Add(match);
            }
            string folder = DataPath == null ? null : key.Length == 0 ? DataPath : FindFolder(key + "/x");
            if (folder != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(DataPath, f).Replace('\\', '/');
                    found.Add(LoadFile(Key(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length))));
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The asset is loaded at once and isDone is always true, while in Unity the request
        /// completes asynchronously.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }
        public Object asset { get; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            MonoBehaviour.Call(so, MonoBehaviour.FindMethod(type, "Awake", 0), null);
            MonoBehaviour.Call(so, MonoBehaviour.FindMethod(type, "OnEnable", 0), null);
            return so;
        }
    }
}
