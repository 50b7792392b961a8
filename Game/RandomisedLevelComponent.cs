using UnityEngine;

/// <summary>
/// The seed of a chunk's random parts, fixed by the chunk's index so a chunk rebuilds the same way.
/// </summary>
public class RandomisedLevelComponent : MonoBehaviour
{
    public int seed;

    public void RecalcSeedForIndex(int chunkIndex)
    {
        seed = PersistentLevelChunkPlacer.GetFreshRandForChunkIndex(chunkIndex).Next();
    }
}
