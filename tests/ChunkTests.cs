using System.Linq;
using UnityEngine;
using Xunit;
using static TestRun;

// The level's chunks, as the host's world lays them ahead of the player.
public class ChunkTests
{
    [Fact]
    public void ChunksAheadAreBuiltForPlayerAndOpponentsAndOneLeftBehindIsDestroyed()
    {
        Reset(NewSaveFile());
        Inventory.Instance.SelectedWorldType.Value = (int)WorldType.RaceTrack;
        HostScene.Build();
        HostScene.Step();
        Transform world = World.Instance.transform;
        Assert.False(Game.Instance.levelChunks.allChunksAreLoaded);
        HostCommands.Run("frames 120");
        Assert.True(Game.Instance.levelChunks.allChunksAreLoaded);

        // Chunks 0..3, each with the player's pavers and boxes, baked by material.
        Assert.Equal(new[] { "Chunk0", "Chunk1", "Chunk2", "Chunk3" }, world.Cast<Transform>().Select(t => t.name));
        Transform chunk2 = world.GetChild(2);
        Ground player = Ground.MainPlayerInstance;
        Crack[] playerCracks = Cracks(player, 30f, 45f);
        Assert.True(playerCracks.Length > 5);
        Assert.Equal(playerCracks[0].minPos - 30f + 0.1f, playerCracks[0].localStartPoint, 3);
        BoxCollider[] boxes = chunk2.Find("Boxes").GetComponentsInChildren<BoxCollider>();
        Assert.Contains(playerCracks[0].collision, boxes);
        Assert.Equal(Layers.Ground.Index, playerCracks[0].collision.gameObject.layer);
        BoxCollider wall = boxes.Single(b => b.gameObject.tag == "Untagged");
        Assert.Equal(9f, wall.size.y);
        MeshRenderer[] baked = chunk2.Cast<Transform>().Where(t => t.name == "BakedMesh").Select(t => t.GetComponent<MeshRenderer>()).ToArray();
        Assert.Equal(5, baked.Count(r => r.sharedMaterial == GlobalReferences.Instance.levelMaterial));
        Assert.Equal(2, baked.Count(r => r.sharedMaterial.name == "Wall"));
        Assert.Single(baked, r => r.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.Off && !r.receiveShadows);

        // The race track's opponents get their own lanes from chunk 1 on.
        Ground opponent = Game.Instance.opponentPlayerGrounds[1];
        Assert.Empty(Cracks(opponent, 0f, 15f));
        Assert.Equal(-3f, Cracks(opponent, 30f, 45f)[0].localChunkTransformMatrix.m03);

        // Checkpoints only from disableCheckpointSpawnsBeforeDistance (20) on.
        int[] checkpoints = world.Cast<Transform>().Select(t => t.Find("DynamicObjects").Cast<Transform>().Count(c => c.name == "Checkpoint(Clone)")).ToArray();
        Assert.Equal(new[] { 0, 0, 1, 1 }, checkpoints);

        // Far enough on, chunk 0 goes with its cracks and boxes, and chunk 5 is laid.
        BoxCollider firstBox = Cracks(player, 0f, 15f).First(c => c.collision != null).collision;
        BiPed.Instance.RebaseWholeBody(Vector3.forward * 35f, Quaternion.identity);
        HostCommands.Run("frames 120");
        Assert.Equal(new[] { "Chunk1", "Chunk2", "Chunk3", "Chunk4", "Chunk5" }, world.Cast<Transform>().Select(t => t.name));
        Assert.Empty(Cracks(player, 0f, 15f));
        Assert.Empty(Cracks(opponent, 0f, 15f));
        // Its boxes went back to the pool (and on to the new chunks), not down with it.
        Transform holder = firstBox.transform.parent;
        Assert.True(holder == BoxManager.Instance.transform || holder.parent.name == "Chunk4" || holder.parent.name == "Chunk5");
    }

    static Crack[] Cracks(Ground ground, float from, float to)
    {
        var cracks = new System.Collections.Generic.List<Crack>();
        for (Crack crack = ground.firstCrack; crack != null; crack = crack.nextCrack)
        {
            if (crack.minPos >= from && crack.minPos < to)
            {
                cracks.Add(crack);
            }
        }
        return cracks.ToArray();
    }
}
