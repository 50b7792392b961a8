// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// The host rebuilds a scene in LoadRequested; LoadScene is finished at the end of the frame, as in Unity.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static Scene? pending;

        public static Action<string> LoadRequested;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex) => Load(new Scene { name = sceneBuildIndex.ToString(), buildIndex = sceneBuildIndex });

        // As in Unity, the load happens at the end of the frame, also when asked between frames
        // (a tap's handlers run outside PlayerLoop.Step here).
        static void Load(Scene scene)
        {
            pending = scene;
        }

        internal static void FinishLoad()
        {
            if (pending == null) return;
            active = pending.Value;
            pending = null;
            foreach (GameObject go in PlayerLoop.gameObjects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                go.DestroyNow();
            Time.timeSinceLevelLoad = 0f;
            LoadRequested?.Invoke(active.name);
        }

        internal static void Reset()
        {
            active = new Scene { name = "", buildIndex = 0 };
            pending = null;
        }
    }
}
