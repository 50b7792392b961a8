// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Materials, textures and shaders hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        /// <summary>
        /// Any name gives a shader here, created on first request and reused after, whereas Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));

        T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;
    }

    public class Material : Object
    {
        Dictionary<int, object> values = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            values = new Dictionary<int, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            values = new Dictionary<int, object>(mat.values);
            keywords = new HashSet<string>(mat.keywords);
        }

        T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;

        internal override Object CloneAsset() => new Material(this);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            name = "";
        }

        /// <summary>
        /// Nothing is decoded here: at most width and height are set, from bytes 16 to 23 read as
        /// big-endian ints, while Unity loads the image's pixels into the texture and resizes it to
        /// match.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data.Length >= 24 && data.Take(8).SequenceEqual(png))
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            return data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored and the sprite keeps none of them, unlike Unity,
        /// whose sprite exposes them through its texture, rect and pivot properties.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = "" };
    }
}
