using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the game's scene in code, as the scene file does in Unity. A scene load destroys every
/// object at the end of that frame and builds the scene again, as in Unity.
/// </summary>
public static class HostScene
{
    static bool reloadRequested;

    public static Game Build()
    {
        SceneManager.LoadRequested = scene =>
        {
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            {
                if (go.transform.parent == null)
                {
                    Object.Destroy(go);
                }
            }
            reloadRequested = true;
        };

        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject root = new GameObject("Game");
        Game game = root.AddComponent<Game>();
        game.rootTransform = root.transform;
        return game;
    }

    /// <summary>
    /// One frame of the player loop at a fixed 1/60 s.
    /// </summary>
    public static void Step()
    {
        PlayerLoop.Step(1f / 60f);
        if (reloadRequested)
        {
            reloadRequested = false;
            Build();
        }
    }
}
