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
        bool instanced;
        Dictionary<int, object> block;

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
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; } }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing here; in Unity this queues the mesh to be drawn this frame.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true) { }
    }

    public sealed class Camera : Behaviour
    {
        float aspectValue = -1f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect { get => aspectValue > 0f ? aspectValue : (float)pixelWidth / pixelHeight; set => aspectValue = value; }
        public int cullingMask { get; set; } = -1;
        /// <summary>
        /// Always the full screen size here, while Unity gives the size of the camera's own
        /// viewport rect in pixels.
        /// </summary>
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
    }
}
