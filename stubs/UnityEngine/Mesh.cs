// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// Meshes hold their data; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }

        public Bounds bounds { get; set; }

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }

        public int[] triangles
        {
            get => subMeshes.SelectMany(t => t).ToArray();
            set
            {
                subMeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (value >= 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Does nothing here, so the mesh keeps its data and stays readable even when
        /// markNoLongerReadable is true. Unity sends the data to the GPU and, with that flag, frees
        /// the CPU copy so the vertices can no longer be read.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        /// <summary>
        /// hasLightmapData is ignored, and only positions, normals, the first UV set and colours
        /// are combined. Unity's CombineMeshes also carries the other vertex channels, such as
        /// tangents and further UV sets.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData = false)
        {
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var u = new List<Vector2>();
            var c = new List<Color>();
            var tris = new List<int[]>();
            bool anyNormals = combine.Any(ci => ci.mesh != null && ci.mesh.norms.Length > 0);
            bool anyUvs = combine.Any(ci => ci.mesh != null && ci.mesh.uvs.Length > 0);
            bool anyColors = combine.Any(ci => ci.mesh != null && ci.mesh.cols.Length > 0);
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndex = v.Count;
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.verts[i]) : m.verts[i]);
                    if (anyNormals) n.Add(i < m.norms.Length ? (useMatrices ? ci.transform.MultiplyVector(m.norms[i]).normalized : m.norms[i]) : Vector3.zero);
                    if (anyUvs) u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
                    if (anyColors) c.Add(i < m.cols.Length ? m.cols[i] : Color.white);
                }
                int sub = Mathf.Clamp(ci.subMeshIndex, 0, m.subMeshes.Count - 1);
                tris.Add(m.subMeshes[sub].Select(t => t + baseIndex).ToArray());
            }
            verts = v.ToArray();
            norms = n.ToArray();
            uvs = u.ToArray();
            cols = c.ToArray();
            subMeshes = mergeSubMeshes || tris.Count == 0 ? new List<int[]> { tris.SelectMany(t => t).ToArray() } : tris;
            RecalculateBounds();
        }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy.subMeshes = subMeshes.Select(t => (int[])t.Clone()).ToList();
            return copy;
        }
    }
}
