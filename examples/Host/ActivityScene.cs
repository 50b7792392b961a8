using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timed activity's part of the scene: the publisher's settings (activity on), the ad manager,
/// the score, the main menu's buttons, world select's costumes button, the start countdown, the places under the Game root that the
/// activity's screens go to, and its prefabs registered under the Resources paths it loads: the
/// end panel (its buttons call the panel's methods, as the inspector wires them), the
/// mission display, the world select's cooldown and play count.
/// </summary>
public static class ActivityScene
{
    public static void Build(Game game)
    {
        GameObject root = game.gameObject;
        if (game.yodo1Control == null)
        {
            game.yodo1Control = root.AddComponent<Yodo1Control>();
        }
        game.yodo1Control.isActiveActivity = true;
        // The activity runs for another week.
        game.yodo1Control.activityEndTime = UnbiasedTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        if (Yodo1AdManager.instance == null)
        {
            root.AddComponent<Yodo1AdManager>();
        }
        root.AddComponent<Score>();

        // The camera waits where it is before a run; the main menu sits to its left.
        game.preGameCameraPosition = MainCamera.InstancePos;
        if (game.mainButtons == null)
        {
            game.mainButtons = new GameObject("MainButtons").AddComponent<MainButtons>();
        }
        game.mainButtons.mainMenuCanvas = Child("MainMenuCanvas", game.mainButtons.transform);
        game.mainButtons.mainMenuCanvas.position = game.preGameCameraPosition + new Vector3(-10f, 0f, 0f);
        // World select's costumes button, which the activity colours.
        Button("Costumes", game.worldSelectMenu.buttonsContainer, () => Game.Instance.IsInCharacterSelect = true);
        GameObject countdown = Child("CountdownAnimation", root.transform).gameObject;
        countdown.SetActive(false);
        game.countdownAnimation = countdown.transform;

        Transform canvas = Child("Canvas", Child("MainMenu", Child("GameScene", root.transform)));
        Child("SafeAreaSizer", canvas);
        Child("MissionPosition", root.transform.Find("GameScene"));

        prefabs = new GameObject("ActivityPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        Resources.Register("Valdedor/Yodo1ActivityEndView", EndView());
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

    /// <summary>
    /// What an activity run shows in the activity's world (mission, budget left, plays, the revive
    /// menu's text, the end panel), or null elsewhere.
    /// </summary>
    public static string State()
    {
        Game game = Game.Instance;
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
        if (game == null || World.Instance == null || !game.yodo1Control.isActiveActivity || !World.Instance.isActivityWorldType(WorldType.AllWorlds) || activity.currentMissionInfo == null || activity.yodo1ActivityEndView == null)
        {
            return null;
        }
        Yodo1ActivityEndView view = activity.yodo1ActivityEndView;
        string left = activity.isCurrentActionTypeTime() ? (Score.Instance.score / 10f).ToString("0.0", CultureInfo.InvariantCulture) + " s" : activity.getCurrentStepCount() + " steps";
        string panel = view.endViewTitleWin.gameObject.activeSelf ? "won " : "failed ";
        return string.Format(CultureInfo.InvariantCulture, "activity: {0} mission, {1} left, plays={2} revive={3} panel={4}",
            activity.currentMissionInfo.action, left, Inventory.Instance.Yodo1ActivityPlayCounts.Value,
            view.reviveMenuCounter.gameObject.activeInHierarchy ? Shown(view.reviveTitle) + " " + Shown(view.reviveContent) : "-",
            view.specialButtons.gameObject.activeInHierarchy ? panel + Shown(view.hightHeelledCount) + " " + Shown(view.playCount) : "-");
    }

    static string Shown(FontRenderer text)
    {
        return text.ActualText ?? (text.translationKey != null ? text.translationKey.Translation : "");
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
