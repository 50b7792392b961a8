using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using static HostScene;

/// <summary>
/// The timed activity's part of the scene: the publisher's settings (activity on),
/// the score, the main menu's buttons, world select's costumes button, the start countdown, the places under the Game root that the
/// activity's screens go to, and its prefabs registered under the Resources paths it loads: the
/// end panel (its buttons call the panel's methods, as the inspector wires them), the
/// mission display, the present counter, the world select's cooldown and play count.
/// </summary>
public static class ActivityScene
{
    public static void Build(Game game)
    {
        GameObject root = game.gameObject;
        game.yodo1Control.isActiveActivity = true;
        // The activity runs for another week.
        game.yodo1Control.activityEndTime = UnbiasedTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        root.AddComponent<Score>();

        // The camera waits where it is before a run; the main menu sits to its left.
        game.preGameCameraPosition = MainCamera.InstancePos;
        game.mainButtons.mainMenuCanvas = Child(game.mainButtons.transform, "MainMenuCanvas");
        game.mainButtons.mainMenuCanvas.position = game.preGameCameraPosition + new Vector3(-10f, 0f, 0f);
        // World select's costumes button, which the activity colours.
        Button(game.worldSelectMenu.buttonsContainer, "Costumes", () => Game.Instance.IsInCharacterSelect = true);
        GameObject countdown = Child(root.transform, "CountdownAnimation").gameObject;
        countdown.SetActive(false);
        game.countdownAnimation = countdown.transform;

        Transform canvas = Child(Child(Child(root.transform, "GameScene"), "MainMenu"), "Canvas");
        Child(canvas, "SafeAreaSizer");
        Child(root.transform.Find("GameScene"), "MissionPosition");
        // The run's board: its mission and reward.
        Yodo1NewWorldEntrance board = Child(root.transform.Find("GameScene"), "NewWorldEntrance").gameObject.AddComponent<Yodo1NewWorldEntrance>();
        board.title = Text(board.transform, "Title");
        board.rewards = Text(board.transform, "Rewards");
        // The run's coin counter, whose place the activity's present counter takes.
        Text(Child(Child(Child(root.transform.Find("GameScene"), "ScorePosition"), "CoinCounter"), "CoinPos"), "CoinCounter");

        prefabs = new GameObject("ActivityPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        Resources.Register("Valdedor/Yodo1ActivityEndView", EndView());
        Resources.Register("Valdedor/Yodo1MissionDisplay", Prefab("Yodo1MissionDisplay"));
        Resources.Register("Valdedor/PausePresentCounter", Prefab("PausePresentCounter"));
        GameObject cooldown = Prefab("Yodo1ActivityCooldown");
        Text(cooldown.transform, "Text").translationKey = new TranslationReference("ActivityCooldown");
        Resources.Register("Valdedor/Yodo1ActivityCooldown", cooldown);
        GameObject playCount = Prefab("Yodo1ActivityPlayCount");
        Text(playCount.transform, "ActivityPlayCount");
        MeshButton adForPlays = Button(Child(playCount.transform, "AdForPlayCount"), "Button", () => { });
        adForPlays.fontRenderers = new[] { Text(adForPlays.transform, "Text") };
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
        view.specialButtons = Child(go.transform, "SpecialButtons");
        Transform special = view.specialButtons;
        view.endViewTitleWin = Text(special, "TitleWin");
        view.endViewTitleFail = Text(special, "TitleFail");
        view.hightHeelledCount = Text(Child(special, "Highlight"), "PresentCount");
        view.watchAdForDoubleButton = Button(special, "WatchAdForDouble", () => View().watchAdForDouble());
        view.freeGiftButton = Button(special, "FreeGift", () => View().openFreeGift());
        view.acceptButton = Button(special, "Replay", () => View().AcceptButton());
        view.playCount = Text(special, "PlayCount");
        Button(special, "ModeSelect", () => View().ModeSelectButtonPressed());
        Button(special, "WinAPrize", () => View().WinAPrizeButtonPressed());

        Transform revive = Child(go.transform, "ReviveMenu");
        view.reviveMenuCounter = Child(revive, "ReviveCounter").gameObject.AddComponent<NumericCounter>();
        view.reviveMenuCounter.fontRenderer = view.reviveMenuCounter.gameObject.AddComponent<FontRenderer>();
        view.reviveMenuRadialCounter = Child(revive, "ReviveRadial").gameObject.AddComponent<Image>();
        view.reviveTitle = Text(revive, "ReviveTitle");
        view.reviveContent = Text(revive, "ReviveContent");
        view.watchAdForReviveButton = Button(revive, "WatchAdForRevive", () => View().watchAdForRevive());
        Button(revive, "SkipRevive", () => View().SkipReviveMenuPressed());
        revive.gameObject.SetActive(false);
        view.replayKitObj = Button(go.transform, "ReplayKit", () => View().ReplaykitShow()).gameObject;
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
        return string.Format(CultureInfo.InvariantCulture, "activity: {0} mission, {1} left, presents={5} plays={2} revive={3} panel={4}",
            activity.currentMissionInfo.action, left, Inventory.Instance.Yodo1ActivityPlayCounts.Value,
            view.reviveMenuCounter.gameObject.activeInHierarchy ? Shown(view.reviveTitle) + " " + Shown(view.reviveContent) : "-",
            view.specialButtons.gameObject.activeInHierarchy ? panel + Shown(view.hightHeelledCount) + " " + Shown(view.playCount) : "-", activity.presentCount);
    }

    // Prefabs wait under an inactive holder, so they neither run nor show; their copies are active.
    static Transform prefabs;

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(prefabs, false);
        return go;
    }
}
