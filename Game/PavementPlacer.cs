using UnityEngine;

/// <summary>
/// In a chunk prefab: lays the pavement along z from here, a crack and then its paver, each paver
/// of a random length, up to length further on.
/// </summary>
public class PavementPlacer : MonoBehaviour
{
    // Which of GlobalReferences.PavementMesh draws these pavers.
    public int pavementMeshIndex;
    public float length = 15f;
    public float minPaverLength = 0.8f;
    public float maxPaverLength = 1.6f;
    public float crackWidth = 0.1f;
    public float paverWidth = 1f;
    public float paverThickness = 0.25f;
    public float coinChance;
    // The first crack laid here starts a checkpoint.
    public bool firstCrackIsCheckpoint;

    /// <summary>
    /// Adds the cracks to the ground, going on from where its pavement ends if that lies past
    /// this placer (at z in parent, the chunk), and gives the first and last laid (null for none).
    /// A crack's minPos and maxPos are along the ground; its paver, from localStartPoint in the
    /// chunk, is drawn xOffset to the side.
    /// </summary>
    public void CreateCracks(System.Random rand, Ground ground, Transform parent, float z, float xOffset, out Crack first, out Crack last)
    {
        first = null;
        last = null;
        float chunkZ = parent.position.z;
        float pos = chunkZ + z;
        float end = pos + length;
        if (ground.lastCrack != null)
        {
            pos = Mathf.Max(pos, ground.lastCrack.maxPos + ground.lastCrack.length);
        }
        while (pos < end)
        {
            Crack crack = ground.AddCrack(pos, pos + crackWidth);
            crack.length = Mathf.Lerp(minPaverLength, maxPaverLength, (float)rand.NextDouble());
            crack.width = paverWidth;
            crack.scale = new Vector3(paverWidth, paverThickness, crack.length);
            crack.localStartPoint = crack.maxPos - chunkZ;
            crack.localChunkTransformMatrix = Matrix4x4.TRS(new Vector3(xOffset, 0f, crack.localStartPoint), Quaternion.identity, crack.scale);
            crack.hasCoin = rand.NextDouble() < coinChance;
            crack.isFirstCrackOfCheckpoint = firstCrackIsCheckpoint && first == null;
            if (first == null)
            {
                first = crack;
            }
            last = crack;
            pos = crack.maxPos + crack.length;
        }
    }
}
