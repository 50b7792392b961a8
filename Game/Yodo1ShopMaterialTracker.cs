using UnityEngine;

/// <summary>
/// A mesh of a shop preview with its own materials and the grey alternates shown while the pack
/// is not bought.
/// </summary>
public struct Yodo1ShopMaterialTracker
{
    public MeshRenderer mesh;
    public Material[] materials;
    public Material[] alternate;
}
