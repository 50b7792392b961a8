using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene's central object: the menu state and the eased amounts that move the screens in and
/// out, the stats of the current run, and the per-frame work that belongs to no screen.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game Instance { get; private set; }

    // Menus animate on unscaled time, so they keep their speed whatever the gameplay time scale.
    public static float unscaledTime { get { return Time.unscaledTime; } }
    public static float unscaledDeltaTime { get { return Time.unscaledDeltaTime; } }
    public static float aspectRatio { get { return (float)Screen.width / Screen.height; } }
    public static bool isTV { get { return Application.platform == RuntimePlatform.tvOS; } }
    // The full game, not the demo build.
    public static bool IsDemo { get { return false; } }
    // A chunk's length along z, and building chunks whole at once.
    public const int LengthPerChunk = 15;
    public static bool loadThingsInstantly;
    // Where the character starts, and input held back from the screens.
    public static Vector3 startCharacterOffset = Vector3.zero;
    public static bool BlockInput;

    // The scene's screens and parts: the publisher's side (activity settings, ad service), the main
    // menu's buttons, the turntable and sticker editor, the world select, the prize machine, the
    // level being loaded, the gift shop's menu (put in the scene by the shop at start), the ad
    // manager, the display of a completed mission's reward and the activity's start countdown.
    public Transform rootTransform;
    public Yodo1Control yodo1Control;
    public MainButtons mainButtons;
    public CharacterTurnTable characterTurnTable;
    public StickerEditorMenu stickerEditorMenu;
    public WorldSelectMenu worldSelectMenu;
    public CharacterLauncherMachine launcherMachine;
    public PersistentLevelChunkPlacer levelChunks;
    public Yodo1ShopSelectMenu yodo1ShopSelectMenu;
    public Yodo1AdManager yodo1AdManager;
    public MissionDisplay missionDisplay;
    public Component countdownAnimation;

    // How much the menu in and out amounts move per second.
    public float menuTransitionSpeed = 2f;
    // The footprint colour per combo.
    public Color[] comboColours = { Color.white, new Color(1f, 0.9f, 0.2f), new Color(0.3f, 1f, 0.3f), new Color(0.2f, 0.8f, 1f), new Color(1f, 0.4f, 1f) };
    // Fewer shadows on weak devices.
    public bool useLessShadows;
    // Whether the activity's tutorial is done, and where the camera waits before a run.
    public bool hasPassedTutorial = true;
    public Vector3 preGameCameraPosition;
    // Where the character starts in the first chunk, and where the main menu's camera looks.
    public float characterSpawnOffsetInChunk;
    public Vector3 mainMenuCameraLookat;
    // The camera's usual drag, acceleration and field of view, and whether a screen change runs
    // with the world already in (the prize machine is then out).
    public float cameraDrag = 0.8f;
    public float cameraAcceleration = 5f;
    public float defaultFieldOfView = 60f;
    public bool transitionWithWorldAlreadyIn;
    // How far the level has flown back and the player faded out (0 none, 1 full).
    public float levelBackAmount;
    public float playerFadeAmount;

    public PerGameStats thisGame = new PerGameStats();
    // The race track opponents' grounds beside the player's.
    public Ground[] opponentPlayerGrounds = NewGrounds(SteppyChallenges.DesiredOpponentCount);

    // True for the frame in which Escape (Android back) was pressed.
    public bool escapePressed { get; private set; }
    // A button activated by its key; pressed on the next Update.
    public ISubmitHandler activateButtonNextUpdate;

    private MenuState m_menuState = MenuState.Gameplay;
    public MenuState previousMenuState { get; private set; }

    public MenuState menuState
    {
        get
        {
            return m_menuState;
        }
        set
        {
            if (value != m_menuState)
            {
                previousMenuState = m_menuState;
                m_menuState = value;
            }
        }
    }

    /// <summary>
    /// Entering a state leaves the current one; leaving the current state goes back to Gameplay.
    /// Leaving a state the game is not in does nothing.
    /// </summary>
    public void SetIsInState(MenuState state, bool value)
    {
        if (value)
        {
            menuState = state;
        }
        else if (menuState == state)
        {
            menuState = MenuState.Gameplay;
        }
    }

    public bool IsInGameplay { get { return menuState == MenuState.Gameplay; } set { SetIsInState(MenuState.Gameplay, value); } }
    public bool IsInCharacterSelect { get { return menuState == MenuState.CharacterSelect; } set { SetIsInState(MenuState.CharacterSelect, value); } }
    public bool IsInWorldSelect { get { return menuState == MenuState.WorldSelect; } set { SetIsInState(MenuState.WorldSelect, value); } }
    public bool IsInLauncherSelect { get { return menuState == MenuState.LauncherSelect; } set { SetIsInState(MenuState.LauncherSelect, value); } }
    public bool IsInYodo1ShopSelect { get { return menuState == MenuState.Yodo1ShopSelect; } set { SetIsInState(MenuState.Yodo1ShopSelect, value); } }
    public bool IsInStickerEditor { get { return menuState == MenuState.StickerEditor; } set { SetIsInState(MenuState.StickerEditor, value); } }
    public bool IsInBadgeSelect { get { return menuState == MenuState.BadgeSelect; } set { SetIsInState(MenuState.BadgeSelect, value); } }
    public bool IsInChallengePrepare { get { return menuState == MenuState.ChallengePrepare; } set { SetIsInState(MenuState.ChallengePrepare, value); } }
    public bool IsInHolidayMenu { get { return menuState == MenuState.HolidayMenu; } set { SetIsInState(MenuState.HolidayMenu, value); } }

    // 0 when the screen is out, 1 when it is fully in; each eases toward its state every frame.
    public float characterSelectMenuAmount { get; private set; }
    public float worldSelectMenuAmount { get; private set; }
    public float launcherInAmount { get; private set; }
    public float shopSelectMenuAmount { get; private set; }
    public float stickerEditorMenuAmount { get; private set; }
    public float challengePrepareMenuAmount { get; private set; }
    public float anySelectionMenuInAmount { get; private set; }
    public float anySelectionMenuWithCharacterInAmount { get; private set; }
    // How far the camera has gone back after a death.
    public float currentCameraLerpBetweenInGameAndMenu { get; private set; }
    public float unscaledTimeOfLevelLoad { get; private set; }
    public float unscaledTimeSinceReset { get { return unscaledTime - unscaledTimeOfLevelLoad; } }
    bool activityDeathSeen;

    public bool IsInputHeld { get { return Input.GetMouseButton(0) || Input.touchCount > 0; } }
    public bool HasPlayerDied { get { return BiPed.Instance != null && BiPed.Instance.hasFallenOver; } }
    public bool HasPlayerStartedStepping { get { return BiPed.Instance != null && BiPed.Instance.HasStartedStepping; } }
    // A run ends only with the player's death.
    public bool HasEndedGame { get { return HasPlayerDied; } }
    bool isInActivityWorld { get { return yodo1Control.isActiveActivity && World.Instance.isActivityWorldType(WorldType.AllWorlds); } }

    /// <summary>
    /// Eased 0..1 progress of a move that speeds up, then slows down, over t in 0..1.
    /// </summary>
    public static float GetDistanceForTime(float t)
    {
        t = Mathf.Clamp01(t);
        return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
    }

    /// <summary>
    /// The speeding-up half alone: starts slow, ends fast.
    /// </summary>
    public static float GetDistanceForTimeHalf(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t;
    }

    /// <summary>
    /// The slowing-down half alone: starts fast, ends slow.
    /// </summary>
    public static float GetDistanceForTimeHalfInverted(float t)
    {
        t = 1f - Mathf.Clamp01(t);
        return 1f - t * t;
    }

    static Ground[] NewGrounds(int count)
    {
        Ground[] grounds = new Ground[count];
        for (int i = 0; i < count; i++)
        {
            grounds[i] = new Ground();
        }
        return grounds;
    }

    void Awake()
    {
        Instance = this;
        unscaledTimeOfLevelLoad = unscaledTime;
        Ground.MainPlayerInstance = new Ground();
    }

    void Start()
    {
        LiveOpsDelegateManager.Instance.Init();
        LiveOpsManager.Instance.PullLiveOpsData();
        BiPed.SpawnPlayer();
        characterTurnTable.Initialise();
        StartMission();
        Yodo1ShopPropertyLiveOPS.Instance.Init();
        Yodo1ActivityControl.Instance.Initialize();
        // A run's clock starts at zero: restart() leaves the live-play frame count as it was.
        Yodo1ActivityControl.Instance.fixedFrameCount = 0;
        Yodo1ActivityControl.Instance.RefreshPausePresentCounter();
        // The world select starts at the world loaded, so a replay from the end panel plays it again.
        worldSelectMenu.currentSelectedWorld = Inventory.Instance.SelectedWorldType.Value;
    }

    void Update()
    {
        escapePressed = Input.GetKeyDown(KeyCode.Escape);
        if (activateButtonNextUpdate != null)
        {
            ISubmitHandler button = activateButtonNextUpdate;
            activateButtonNextUpdate = null;
            button.OnSubmit(null);
        }

        Time.timeScale = SteppyRemoteSettings.gameplayTimeScale;
        ScreenChangeReciever.Update();
        // The holiday menu's back button is live only while the holiday menu is up.
        yodo1Control.HolidayBackButton.SetActive(IsInHolidayMenu);

        bool withCharacter = IsInCharacterSelect || IsInStickerEditor || IsInBadgeSelect;
        bool anySelection = withCharacter || IsInWorldSelect || IsInLauncherSelect || IsInYodo1ShopSelect || IsInChallengePrepare;
        characterSelectMenuAmount = EaseToward(characterSelectMenuAmount, IsInCharacterSelect);
        worldSelectMenuAmount = EaseToward(worldSelectMenuAmount, IsInWorldSelect);
        launcherInAmount = EaseToward(launcherInAmount, IsInLauncherSelect);
        shopSelectMenuAmount = EaseToward(shopSelectMenuAmount, IsInYodo1ShopSelect);
        stickerEditorMenuAmount = EaseToward(stickerEditorMenuAmount, IsInStickerEditor);
        challengePrepareMenuAmount = EaseToward(challengePrepareMenuAmount, IsInChallengePrepare);
        anySelectionMenuInAmount = EaseToward(anySelectionMenuInAmount, anySelection);
        anySelectionMenuWithCharacterInAmount = EaseToward(anySelectionMenuWithCharacterInAmount, withCharacter);
        currentCameraLerpBetweenInGameAndMenu = EaseToward(currentCameraLerpBetweenInGameAndMenu, HasPlayerDied);
        UpdateActivity();
        // After a death outside the activity world, the revive button shows while there is a
        // revive to use: free-revive time or a capsule.
        Yodo1UIManager ui = Yodo1UIManager.Instance;
        ui.updateYodo1ReviveButton(HasPlayerDied && IsInGameplay && !World.Instance.isActivityWorldType(WorldType.AllWorlds)
            && (!ui.Yodo1ReviveTime.HasBeenPassed || ui.Yodo1ReviveCount.Value > 0));
        if (IsInCharacterSelect || characterSelectMenuAmount > 0f)
        {
            // The camera looks at the turntable while it is shown.
            MainCamera.InstancePos = characterTurnTable.desiredCameraPosition;
            MainCamera.Instance.transform.rotation = Quaternion.LookRotation(characterTurnTable.desiredCameraLookat - characterTurnTable.desiredCameraPosition);
        }
        // Every frame: while closed, the turntable's rows follow the saved selection.
        characterTurnTable.UpdateTurntable();
        worldSelectMenu.UpdateMenu();
    }

    float EaseToward(float amount, bool isIn)
    {
        return Mathf.MoveTowards(amount, isIn ? 1f : 0f, unscaledDeltaTime * menuTransitionSpeed);
    }

    void FixedUpdate()
    {
        if (BiPed.Instance != null)
        {
            BiPed.Instance.FixedUpdate();
        }
        // The activity's clock holds while the player is down: revive menu, ad, reversal, end panel.
        if (!HasPlayerDied)
        {
            Yodo1ActivityControl.Instance.fixedFrameCountUpdate();
        }
    }

    void LateUpdate()
    {
        if (BiPed.Instance != null)
        {
            BiPed.Instance.UpdateWholeBody();
        }
    }

    /// <summary>
    /// An activity run's work each frame: landed steps count against the budget, running out of
    /// steps or time ends the run, a death offers the revive menu, and after it the end panel shows.
    /// </summary>
    void UpdateActivity()
    {
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
        activity.RefreshActivityEndView();
        if (!isInActivityWorld)
        {
            return;
        }
        // The run starts once it has its mission and the start countdown is over.
        activity.hasActivated |= activity.currentMissionInfo != null && IsInGameplay && !countdownAnimation.gameObject.activeSelf;
        if (activity.isCount)
        {
            activity.isCount = false;
            activity.stepsCount++;
        }
        activity.cheackDied();
        if (activity.playerDied && !HasPlayerDied)
        {
            BiPed.Instance.FallOver(BiPed.DeathType.ActivityMissionFailed, null);
        }
        // A won run ends without the revive menu.
        if (HasPlayerDied && !activityDeathSeen && !activity.isWon)
        {
            activity.showReviveMenu(activity.playerDied);
        }
        activityDeathSeen = HasPlayerDied;
        activity.yodo1ActivityEndView.updateReviveMenuCounter();
        activity.yodo1ActivityEndView.RefreshSpecialButtons(HasPlayerDied && !activity.isActivedReviveMenu(), 1f);
    }

    /// <summary>
    /// A run starts with the mission left active by the last one, or else with a new one.
    /// </summary>
    void StartMission()
    {
        if (!Mission.Instance.HasActiveMission)
        {
            MissionController mission = Mission.Instance.FindNewMission();
            if (mission != null)
            {
                Mission.Instance.ActivateMission(mission);
            }
        }
    }

    /// <summary>
    /// Starts a new run: this run's stats are reset and the scene is loaded afresh.
    /// </summary>
    public void ReloadScene()
    {
        thisGame.Reset();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// The colour of a combo of that many steps; long combos keep the last colour.
    /// </summary>
    public Color GetColorForCombo(int combo)
    {
        return comboColours[Mathf.Clamp(combo, 0, comboColours.Length - 1)];
    }

    /// <summary>
    /// The distance walked, in whole units, of a world position from the level's start at z 0.
    /// </summary>
    public int GetDistanceForWorldPosition(float z)
    {
        return Mathf.FloorToInt(z);
    }

    /// <summary>
    /// Coins collected at a position fly to the destination's counter, one every timeBetweenCoins
    /// seconds (all at once if instant), each adding coinValue to the player's coins and, if
    /// countInThisGame, to this run's stats.
    /// </summary>
    public void AddCollectedCoin(Vector3 position, Quaternion rotation, Coin.Destination destination, int numCoins, float timeBetweenCoins, bool countInThisGame, bool instant, int coinValue)
    {
        Debug.Log(numCoins + " coins to " + destination);
        StartCoroutine(PayCoins(numCoins, instant ? 0f : timeBetweenCoins, countInThisGame, coinValue));
    }

    System.Collections.IEnumerator PayCoins(int numCoins, float timeBetweenCoins, bool countInThisGame, int coinValue)
    {
        for (int i = 0; i < numCoins; i++)
        {
            if (timeBetweenCoins > 0f && i > 0)
            {
                yield return new WaitForSeconds(timeBetweenCoins);
            }
            Inventory.Instance.Coins.Value += coinValue;
            if (countInThisGame)
            {
                thisGame.coinsCollected += coinValue;
            }
        }
    }

    /// <summary>
    /// A scored paver's coin (a bag holds ten) is collected; in the activity's world it is a present.
    /// </summary>
    public void CollectCoin(Crack crack, Vector3 position)
    {
        if (isInActivityWorld)
        {
            Yodo1ActivityControl.Instance.presentCount++;
        }
        else
        {
            AddCollectedCoin(position, Quaternion.identity, Coin.Destination.CoinCounter, crack.isCoinBag ? 10 : 1, 0.05f, countInThisGame: true, instant: false, coinValue: 1);
        }
        crack.hasCoin = crack.isCoinBag = false;
    }

    /// <summary>
    /// Passing the first crack of a checkpoint (where the level places one) counts it and saves its
    /// distance; in the activity's world the first checkpoint is the goal, won within the budget.
    /// </summary>
    public void PassCheckpoint(Crack crack)
    {
        int distance = GetDistanceForWorldPosition(crack.maxPos + 0.01f);
        if (distance < World.Instance.disableCheckpointSpawnsBeforeDistance)
        {
            return;
        }
        thisGame.checkpointsCleared++;
        Inventory.Instance.CheckpointsInCurrentWorld.Value++;
        World.Instance.LastCheckpointDistance.Value = distance;
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
        if (isInActivityWorld && activity.hasActivated && !activity.playerDied)
        {
            activity.isWon = true;
            BiPed.Instance.FallOver(BiPed.DeathType.ActivityMissionWon, null);
        }
    }

    /// <summary>
    /// A run has ended: one more game played, and the achievements it earned unlock.
    /// </summary>
    public void GameEnded()
    {
        Inventory.Instance.Games.Value++;
        Achievements.Instance.CheckAchievements();
    }
}
