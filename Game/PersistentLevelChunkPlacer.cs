using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// On the world: keeps the level laid from a chunk behind the player to chunksAhead in front.
/// Chunks are built in order, a few items a frame, and destroyed once they fall behind. A chunk's
/// generator depends only on the world and the chunk's index, so the level is the same each run.
/// </summary>
public class PersistentLevelChunkPlacer : MonoBehaviour
{
    [System.Serializable]
    public class EnvironmentType
    {
        // The chunk prefabs of this stretch of the level; each chunk picks one.
        public Transform[] chunks = new Transform[0];
        // Tag identifiers that the spawns in this environment must have.
        public TagWithIdentifier[] restrictTags = new TagWithIdentifier[0];
    }

    // The environments the level passes through, chunksPerEnvironment chunks each; the last stays.
    public EnvironmentType[] environments = new EnvironmentType[0];
    public int chunksPerEnvironment = 4;
    public int chunksBehind = 1;
    public int chunksAhead = 3;
    public int maxItemsPerFrame = 32;

    List<PersistentLevelChunk> chunks = new List<PersistentLevelChunk>();
    List<PersistentLevelChunk> chunksBeingBuilt = new List<PersistentLevelChunk>();

    // Every chunk up to chunksAhead is built.
    public bool allChunksAreLoaded
    {
        get { return chunks.Count > 0 && chunksBeingBuilt.Count == 0; }
    }

    public static Random GetFreshRandForChunkIndex(int chunkIndex)
    {
        return new Random(chunkIndex * 64 + (int)World.Instance.worldType);
    }

    EnvironmentType GetEnvironment(int chunkIndex)
    {
        return environments[Mathf.Min(chunkIndex / chunksPerEnvironment, environments.Length - 1)];
    }

    void Update()
    {
        int playerChunk = Mathf.FloorToInt(BiPed.InstancePos.z / Game.LengthPerChunk);
        while (chunks.Count > 0 && chunks[0].chunkIndex < playerChunk - chunksBehind)
        {
            chunksBeingBuilt.Remove(chunks[0]);
            Debug.Log("Level chunk " + chunks[0].chunkIndex + " destroyed");
            chunks[0].Destroy();
            chunks.RemoveAt(0);
        }
        int next = chunks.Count > 0 ? chunks[chunks.Count - 1].chunkIndex + 1 : Mathf.Max(0, playerChunk - chunksBehind);
        for (; next <= playerChunk + chunksAhead; next++)
        {
            CreateChunk(next);
        }
        // One chunk at a time, in order, so each ground's cracks follow on.
        for (int items = 0; items < maxItemsPerFrame && chunksBeingBuilt.Count > 0; items++)
        {
            bool definatelyStopProcessingForThisFrame;
            if (!chunksBeingBuilt[0].CreateNextItem(out definatelyStopProcessingForThisFrame))
            {
                Debug.Log("Level chunk " + chunksBeingBuilt[0].chunkIndex + " built");
                chunksBeingBuilt.RemoveAt(0);
            }
            if (definatelyStopProcessingForThisFrame)
            {
                break;
            }
        }
    }

    void CreateChunk(int chunkIndex)
    {
        PersistentLevelChunk chunk = new PersistentLevelChunk();
        chunk.chunkIndex = chunkIndex;
        chunk.madeForWorldType = World.Instance.worldType;
        chunk.startEnviron = GetEnvironment(chunkIndex);
        chunk.endEnviron = GetEnvironment(chunkIndex + 1);
        // The generator's first value picks the prefab; the chunk gets the rest.
        Random rand = GetFreshRandForChunkIndex(chunkIndex);
        Transform[] prefabs = chunk.startEnviron.chunks;
        Transform asset = prefabs[Mathf.Min((int)(Utils.NextUnilateral(rand) * prefabs.Length), prefabs.Length - 1)];
        Transform chunkTransform = new GameObject("Chunk" + chunkIndex).transform;
        chunkTransform.SetParent(transform, worldPositionStays: false);
        chunkTransform.localPosition = Vector3.forward * (chunkIndex * Game.LengthPerChunk);
        chunks.Add(chunk);
        chunksBeingBuilt.Add(chunk);
        chunk.Init(chunkTransform, asset, rand);
    }
}
