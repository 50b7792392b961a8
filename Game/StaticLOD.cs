using UnityEngine;

/// <summary>
/// Simpler meshes for a static prop further from the path: lods[0] nearest.
/// </summary>
public class StaticLOD : MonoBehaviour
{
    public Mesh[] lods = new Mesh[0];
}
