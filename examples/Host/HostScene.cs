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

    /// <summary>
    /// A TV build: its EventSystem also holds the TV remote's input module.
    /// </summary>
    public static bool IsTV;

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

        GameObject events = new GameObject("EventSystem", typeof(EventSystem));
        if (IsTV)
        {
            events.AddComponent<TVOSInputModule>();
        }

        GameObject root = new GameObject("Game");
        Game game = root.AddComponent<Game>();
        game.rootTransform = root.transform;

        // Shared assets, the main camera and the settings screen's sound toggles.
        new GameObject("GlobalReferences").AddComponent<GlobalReferences>();
        new GameObject("Main Camera", typeof(Camera), typeof(MainCamera));
        Transform settings = new GameObject("SettingsMenu").transform;
        SoundToggle(settings, "SFXToggle", "SFXVolume", KeyCode.None);
        SoundToggle(settings, "MusicToggle", "MusicVolume", KeyCode.M);

        WalkScene.Build(game);
        ChunkScene.Build(game);
        MissionScene.Build(game);
        // Before the screens that open the prize machine.
        LauncherScene.Build(game);
        WorldSelectScene.Build(game);
        ActivityScene.Build(game);
        // The shop puts its buttons in the screens built before it.
        ShopScene.Build(game);
        TurntableScene.Build(game);
        PartsScene.Build(game);
        return game;
    }

    static void SoundToggle(Transform screen, string name, string item, KeyCode key)
    {
        MeshButton button = new GameObject(name, typeof(RectTransform)).AddComponent<MeshButton>();
        button.transform.SetParent(screen, false);
        button.toggleInventoryItem = item;
        button.respondToKey = key;
    }

    // Shared scene-building helpers of the *Scene files.
    public static RectTransform Child(Transform parent, string name, Vector3 localPosition = default)
    {
        RectTransform child = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        child.SetParent(parent, false);
        child.localPosition = localPosition;
        return child;
    }

    public static FontRenderer Text(Transform parent, string name)
    {
        return Child(parent, name).gameObject.AddComponent<FontRenderer>();
    }

    public static MeshButton Button(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        MeshButton button = Child(parent, name).gameObject.AddComponent<MeshButton>();
        button.onClick.AddListener(onClick);
        return button;
    }

    // A text as it is drawn, "-" when hidden (itself, or with a parent when inHierarchy).
    public static string Shown(FontRenderer text, bool inHierarchy = false)
    {
        if (text == null || !(inHierarchy ? text.gameObject.activeInHierarchy : text.gameObject.activeSelf))
        {
            return "-";
        }
        string shown = text.ActualText ?? (text.translationKey != null ? text.translationKey.Translation : "");
        return shown.Replace("{0}", text.stringToInsert ?? text.numberToInsert.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public static Material NewMaterial(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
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
