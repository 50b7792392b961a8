using UnityEngine;
using static HostScene;

/// <summary>
/// The level of the world: its tagged assets (a checkpoint, trees, a bench) registered under
/// Resources, a chunk prefab (a pavement placer, a loader spawning trees, a few static meshes
/// with boxes) and the chunk placer on the world, which lays the chunks ahead of the player.
/// </summary>
public static class ChunkScene
{
    public static void Build(Game game)
    {
        GlobalReferences refs = GlobalReferences.Instance;
        refs.levelMaterial = NewMaterial("Level");
        refs.PavementMesh = new[] { Quad("Paver") };
        Material wallMaterial = NewMaterial("Wall");

        Resources.Register("Level/Checkpoint", Prefab("Checkpoint"));
        Resources.Register("Level/Tree", StaticMesh("Tree", null, Vector3.zero, refs.levelMaterial).gameObject);
        Resources.Register("Level/Bench", Prefab("Bench"));
        new GameObject("TaggedAssets").AddComponent<TaggedAssets>().assets = new[]
        {
            Asset("Level/Checkpoint", "Checkpoint", true),
            Asset("Level/Tree", "Tree", false),
            Asset("Level/Bench", "Tree", true),
        };

        Transform chunk = Prefab("Chunk").transform;
        Transform pavement = new GameObject("Pavement").transform;
        pavement.SetParent(chunk, false);
        PavementPlacer pavers = pavement.gameObject.AddComponent<PavementPlacer>();
        pavers.firstCrackIsCheckpoint = true;
        pavers.coinChance = 0.3f;
        Transform trees = new GameObject("Trees").transform;
        trees.SetParent(chunk, false);
        trees.gameObject.AddComponent<TaggedAssetLoader>().tags = new[] { "Tree" };
        for (int i = 0; i < 3; i++)
        {
            Transform spot = new GameObject("Spot").transform;
            spot.SetParent(trees, false);
            spot.localPosition = new Vector3(-3f, 0f, 2f + 5f * i);
        }
        StaticMesh("Wall", chunk, new Vector3(-1f, 0f, 7.5f), wallMaterial).gameObject.AddComponent<BoxCollider>();
        StaticMesh("Kerb", chunk, new Vector3(-0.6f, 0f, 7.5f), refs.levelMaterial);
        Transform house = StaticMesh("House", chunk, new Vector3(-30f, 0f, 7.5f), wallMaterial);
        house.gameObject.AddComponent<StaticLOD>().lods = new[] { Quad("HouseNear"), Quad("HouseFar") };

        World.Instance.worldType = (WorldType)Inventory.Instance.SelectedWorldType.Value;
        // The activity's goal, its first checkpoint, is at its second chunk; elsewhere at the third.
        World.Instance.disableCheckpointSpawnsBeforeDistance = World.Instance.isActivityWorldType(WorldType.AllWorlds) ? 10 : 20;
        PersistentLevelChunkPlacer placer = World.Instance.gameObject.AddComponent<PersistentLevelChunkPlacer>();
        placer.environments = new[] { new PersistentLevelChunkPlacer.EnvironmentType { chunks = new[] { chunk } } };
        game.levelChunks = placer;
    }

    static TaggedAsset Asset(string path, string tag, bool isDynamic)
    {
        TaggedAsset asset = new TaggedAsset { path = path, isDynamic = isDynamic };
        asset.tags.Add(new TaggedAsset.Tag { tag = tag });
        return asset;
    }

    // A prefab's root is inactive, as an asset is not in the scene; its copies are switched on.
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    static Transform StaticMesh(string name, Transform parent, Vector3 position, Material material)
    {
        GameObject part = parent == null ? Prefab(name) : new GameObject(name);
        part.AddComponent<MeshFilter>().sharedMesh = Quad(name);
        part.AddComponent<MeshRenderer>().sharedMaterial = material;
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        return part.transform;
    }

    // A blank placeholder: one unit square.
    static Mesh Quad(string name)
    {
        Mesh mesh = new Mesh { name = name };
        mesh.vertices = new[] { new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 0f, 0f), new Vector3(-0.5f, 0f, 1f), new Vector3(0.5f, 0f, 1f) };
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
        return mesh;
    }
}
