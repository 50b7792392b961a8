using UnityEngine;

/// <summary>
/// Marks an asset that can be reused; a static one is still baked into its chunk.
/// </summary>
public class PoolableAsset : MonoBehaviour
{
}
