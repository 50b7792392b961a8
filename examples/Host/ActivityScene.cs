using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timed activity's part of the scene: the publisher's settings (activity on), the ad manager,
/// the score, the main menu's buttons, the start countdown, the places under the Game root that the
/// activity's screens go to, and its prefabs registered under the Resources paths it loads: its
/// world, the end panel (its buttons call the panel's methods, as the inspector wires them), the
/// mission display, the world select's cooldown and play count.
/// </summary>
public static class ActivityScene
{
    public static void Build(Game game)
    {
        GameObject root = game.gameObject;
        game.yodo1Control = root.AddComponent<Yodo1Control>();
        game.yodo1Control.isActiveActivity = true;
        // The activity runs for another week.
        game.yodo1Control.activityEndTime = UnbiasedTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        root.AddComponent<Yodo1AdManager>();
        root.AddComponent<Score>();
        if (game.worldSelectMenu == null)
        {
            // Until the world select's own scene part is here: the screen with its canvas only.
            WorldSelectMenu menu = new GameObject("WorldSelectMenu").AddComponent<WorldSelectMenu>();
            menu.uiCanvas = Child("WorldSelectCanvas", menu.transform).gameObject;
            menu.topOffset = (RectTransform)Child("TopOffset", menu.uiCanvas.transform);
            menu.bottomOffset = (RectTransform)Child("BottomOffset", menu.uiCanvas.transform);
            menu.worldInfoContainer = (RectTransform)Child("WorldInfo", menu.bottomOffset);
            if (game.levelChunks == null)
            {
                game.levelChunks = root.AddComponent<PersistentLevelChunkPlacer>();
            }
            game.worldSelectMenu = menu;
        }

        // The camera waits at x 0 before a run; the main menu sits to its left.
        game.mainButtons = new GameObject("MainButtons").AddComponent<MainButtons>();
        game.mainButtons.mainMenuCanvas = Child("MainMenuCanvas", game.mainButtons.transform);
        game.mainButtons.mainMenuCanvas.position = new Vector3(-10f, 0f, 0f);
        GameObject countdown = Child("CountdownAnimation", root.transform).gameObject;
        countdown.SetActive(false);
        game.countdownAnimation = countdown.transform;

        Transform canvas = Child("Canvas", Child("MainMenu", Child("GameScene", root.transform)));
        Child("SafeAreaSizer", canvas);
        Child("MissionPosition", root.transform.Find("GameScene"));

        prefabs = new GameObject("ActivityPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        Resources.Register("Valdedor/Yodo1ActivityEndView", EndView());
        World world = Prefab("Yodo1Activity").AddComponent<World>();
        world.worldType = WorldType.Yodo1Activity;
        Resources.Register("Worlds/Yodo1Activity", world.gameObject);
        Resources.Register("Valdedor/Yodo1MissionDisplay", Prefab("Yodo1MissionDisplay"));
        GameObject cooldown = Prefab("Yodo1ActivityCooldown");
        Text("Text", cooldown.transform).translationKey = new TranslationReference("ActivityCooldown");
        Resources.Register("Valdedor/Yodo1ActivityCooldown", cooldown);
        GameObject playCount = Prefab("Yodo1ActivityPlayCount");
        Text("ActivityPlayCount", playCount.transform);
        MeshButton adForPlays = Button("Button", Child("AdForPlayCount", playCount.transform), () => { });
        adForPlays.fontRenderers = new[] { Text("Text", adForPlays.transform) };
        Resources.Register("Valdedor/Yodo1ActivityPlayCount", playCount);
    }

    static Yodo1ActivityEndView View()
    {
        return Yodo1ActivityControl.Instance.yodo1ActivityEndView;
    }

    static GameObject EndView()
    {
        GameObject go = Prefab("Yodo1ActivityEndView");
        Yodo1ActivityEndView view = go.AddComponent<Yodo1ActivityEndView>();
        view.specialButtons = (RectTransform)Child("SpecialButtons", go.transform);
        Transform special = view.specialButtons;
        view.endViewTitleWin = Text("TitleWin", special);
        view.endViewTitleFail = Text("TitleFail", special);
        view.hightHeelledCount = Text("PresentCount", Child("Highlight", special));
        view.watchAdForDoubleButton = Button("WatchAdForDouble", special, () => View().watchAdForDouble());
        view.freeGiftButton = Button("FreeGift", special, () => View().openFreeGift());
        view.acceptButton = Button("Replay", special, () => View().AcceptButton());
        view.playCount = Text("PlayCount", special);
        Button("ModeSelect", special, () => View().ModeSelectButtonPressed());
        Button("WinAPrize", special, () => View().WinAPrizeButtonPressed());

        Transform revive = Child("ReviveMenu", go.transform);
        view.reviveMenuCounter = Child("ReviveCounter", revive).gameObject.AddComponent<NumericCounter>();
        view.reviveMenuCounter.fontRenderer = view.reviveMenuCounter.gameObject.AddComponent<FontRenderer>();
        view.reviveMenuRadialCounter = Child("ReviveRadial", revive).gameObject.AddComponent<Image>();
        view.reviveTitle = Text("ReviveTitle", revive);
        view.reviveContent = Text("ReviveContent", revive);
        view.watchAdForReviveButton = Button("WatchAdForRevive", revive, () => View().watchAdForRevive());
        Button("SkipRevive", revive, () => View().SkipReviveMenuPressed());
        revive.gameObject.SetActive(false);
        view.replayKitObj = Button("ReplayKit", go.transform, () => View().ReplaykitShow()).gameObject;
        return go;
    }

    // Prefabs wait under an inactive holder, so they neither run nor show; their copies are active.
    static Transform prefabs;

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(prefabs, false);
        return go;
    }

    static Transform Child(string name, Transform parent)
    {
        Transform child = new GameObject(name, typeof(RectTransform)).transform;
        child.SetParent(parent, false);
        return child;
    }

    static FontRenderer Text(string name, Transform parent)
    {
        return Child(name, parent).gameObject.AddComponent<FontRenderer>();
    }

    static MeshButton Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        MeshButton button = Child(name, parent).gameObject.AddComponent<MeshButton>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
