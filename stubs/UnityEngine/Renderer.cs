// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Renderers hold their materials and property blocks; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        bool instanced;
        Dictionary<int, object> block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { sharedMaterial = value; instanced = false; }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties == null ? null : new Dictionary<int, object>(properties.values);

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values = block == null ? new Dictionary<int, object>() : new Dictionary<int, object>(block);
        }

        internal virtual Mesh RenderedMesh => null;

        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                return WorldBounds(transform, mesh.bounds);
            }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh RenderedMesh => GetComponent<MeshFilter>()?.sharedMesh;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        internal override Mesh RenderedMesh => sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }

        public Mesh mesh
        {
            get
            {
                if (!instanced && m_Mesh != null)
                {
                    m_Mesh = (Mesh)Instantiate(m_Mesh);
                    m_Mesh.name = m_Mesh.name.Replace("(Clone)", " Instance");
                }
                instanced = true;
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true) { }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        float aspectValue = -1f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get => aspectValue > 0f ? aspectValue : (float)pixelWidth / pixelHeight; set => aspectValue = value; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float depth { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Camera space: x right, y up, z forward, with half extents of the view at distance 1 (or the ortho size).
        Vector2 HalfExtent(float distance)
        {
            float h = orthographic ? orthographicSize : System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 e = HalfExtent(position.z);
            var local = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = HalfExtent(local.z);
            return new Vector3((local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir.normalized);
        }

        Vector3 ToViewport(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        Vector3 ToScreen(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ToViewport(pos));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ToViewport(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ToScreen(WorldToViewportPoint(position));
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }
}
