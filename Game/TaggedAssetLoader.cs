using UnityEngine;

/// <summary>
/// In a chunk prefab: at each of its children (or once at itself when it has none) a level chunk
/// may spawn an asset carrying one of its tags, placed and picked with the chunk's generator.
/// </summary>
public class TaggedAssetLoader : MonoBehaviour
{
    public struct SpawnState
    {
        public Vector3 offset;
        public Vector3 scale;
        public bool spawn;
        // 0..1: which of the matching assets.
        public float assetRandomness;
    }

    public string[] tags = new string[0];
    // Applies only to chunk nodes less deep than this; 0 for any depth.
    public int maxTransformDepth;
    // One of the children spawns whatever its chance.
    public bool forceAtLeastOne;
    // Spawns scaled below this on any axis are dropped; 0 keeps all.
    public float minScaleThreshold;
    public float spawnChance = 1f;
    // A spawn moves by up to maxOffset either way and is scaled evenly between minScale and maxScale.
    public Vector3 maxOffset;
    public float minScale = 1f;
    public float maxScale = 1f;

    public SpawnState GetSpawnState(System.Random rand)
    {
        SpawnState state;
        state.spawn = rand.NextDouble() < spawnChance;
        state.offset = maxOffset * (float)(rand.NextDouble() * 2.0 - 1.0);
        state.scale = Vector3.one * Mathf.Lerp(minScale, maxScale, (float)rand.NextDouble());
        state.assetRandomness = (float)rand.NextDouble();
        return state;
    }
}
