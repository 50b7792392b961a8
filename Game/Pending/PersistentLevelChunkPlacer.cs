// Build placeholder, not game code: stands in for the level chunk placer (level chunks, J19) until it
// joins the build, so that WorldSelectMenu.cs compiles. No chunks are laid, so all are loaded.
// Delete this file when the real class is added.
using UnityEngine;

public class PersistentLevelChunkPlacer : MonoBehaviour
{
    public bool allChunksAreLoaded
    {
        get { return true; }
    }
}
