/*
 * Builds the prize machine in code and wires its references. Build first attaches the
 * Yodo1Control, the ad manager and MainButtons to the Game. It then creates the machine inactive
 * and fills its transforms, sounds, meshes and three launch types, adds the before-launch and
 * after-launch button screens, registers the animator clips and only then activates it. The clips
 * drive the machine through named fields and events over time. State reads the machine's fields
 * and which result texts are active, and returns a line only while the game is in launcher select.
 */
using System.Globalization;
using UnityEngine;
using static HostScene;

/// <summary>
/// The prize machine's part of the scene: the machine with its wheel, tiles, claw and texts, its
/// buttons (buy, free launch, back, tip; after a launch continue, buy again, free retry), the ad
/// manager's launch ad buttons, the main menu's "win a prize" button, and the machine's animator
/// states as clips: StartLaunch (the StartLaunch event), LauncherSelected / GoodLauncherSelected
/// (HitPlayer) and OpenCapsule (PlayOpenCapsuleSound, LaunchFinished), with the fields they animate.
/// </summary>
public static class LauncherScene
{
    public static void Build(Game game)
    {
        // ActivityScene.Build, which HostScene.Build runs after this, writes into yodo1Control and
        // mainButtons, so those builders must keep this order.
        game.yodo1Control = game.gameObject.AddComponent<Yodo1Control>();
        game.yodo1AdManager = game.gameObject.AddComponent<Yodo1AdManager>();
        game.mainButtons = new GameObject("MainButtons").AddComponent<MainButtons>();
        // The listener looks up Game.Instance when clicked rather than holding this game.
        Button(game.mainButtons.transform, "WinAPrizeButton", () => Game.Instance.mainButtons.WinAPrizeButtonPressed());

        GameObject go = new GameObject("PrizeMachine");
        // Kept inactive while being built, so its components do not run before their fields are
        // set; it is switched on after the clips are registered.
        go.SetActive(false);
        go.AddComponent<Animator>();
        CharacterLauncherMachine machine = go.AddComponent<CharacterLauncherMachine>();
        game.launcherMachine = machine;
        Transform t = go.transform;

        Child(t, "HeadPos", new Vector3(0f, 2.5f, 0f));
        Child(Child(t, "CollectedCapsuleZPos"), "CollectedCapsulePos");
        // Three camera position and look-at pairs (default, launch, final), each local to the
        // machine's root.
        machine.defaultCameraPosition = Child(t, "DefaultCameraPosition", new Vector3(6f, 4f, -6f));
        machine.defaultCameraLookat = Child(t, "DefaultCameraLookat", new Vector3(0f, 2f, 0f));
        machine.cameraPosition = Child(t, "CameraPosition", new Vector3(4f, 3f, -2f));
        machine.cameraLookat = Child(t, "CameraLookat", new Vector3(0f, 2f, 6f));
        machine.finalCameraPosition = Child(t, "FinalCameraPosition", new Vector3(0f, 3f, 30f));
        machine.finalCameraLookat = Child(t, "FinalCameraLookat", new Vector3(0f, 1f, 36f));
        machine.collectedCapsuleTop = Child(t, "CollectedCapsuleTop");
        machine.collectedCapsuleBottom = Child(t, "CollectedCapsuleBottom");
        machine.collectedItemPosition = Child(t, "CollectedItemPosition", new Vector3(0f, 1f, 0f));
        machine.baseThing = Child(t, "WheelBase", new Vector3(0f, 3f, 0f));
        machine.coinPosition = Child(t, "CoinPosition");
        machine.launcherTransform = Child(t, "Launcher");
        machine.claw = Child(t, "Claw");
        machine.clawArmLeft = Child(machine.claw, "ClawArmLeft");
        machine.clawArmRight = Child(machine.claw, "ClawArmRight");
        machine.sparklesTransform = Child(t, "Sparkles").gameObject;
        // Two separate AudioSources on the same object, one for the wheel spin and one for claw
        // movement.
        machine.wheelSpinAudioSource = go.AddComponent<AudioSource>();
        machine.clawMovementAudioSource = go.AddComponent<AudioSource>();
        machine.clawStopMovingSound = Clip("ClawStop");
        machine.spinnerFinalTickSound = Clip("SpinnerFinalTick");
        machine.openNewPrizeSound = Clip("OpenNewPrize");
        machine.openOldPrizeSound = Clip("OpenOldPrize");
        machine.spinnerTickSound = ScriptableObject.CreateInstance<RandomSoundCollection>();
        machine.spinnerTickSound.clips = new[] { Clip("SpinnerTick") };
        machine.friction = 0.95f;
        // Three entries each, one per launch type, matching the three launchTypes built below.
        machine.typeHeightOffsets = new[] { 0.5f, 0f, -0.8f };
        machine.typeSpawnScales = new[] { 1f, 1f, 1f };
        // An empty array, not null, when the machine has no colliders.
        machine.colliders = new BoxCollider[0];
        // Jump distance rises linearly from 0 to 1 over the jump (0.25 of the way gives 0.25);
        // height rises to 1 at the midpoint and falls back to 0.
        machine.jumpDistanceCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        machine.jumpHeightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        machine.wedgeMaterial = NewMaterial("Wedge");
        machine.tileMesh = new Mesh { name = "Tile" };
        machine.topCoinCapsuleMesh = new Mesh { name = "CoinCapsuleTop" };
        machine.bottomCoinCapsuleMesh = new Mesh { name = "CoinCapsuleBottom" };
        // Index i lines up rarities, colors, capsule meshes and launch types: i = 2 is "Rare",
        // yellow, "CapsuleTop2" and "WedgeRare".
        machine.topCapsuleMeshes = new Mesh[3];
        machine.bottomCapsuleMeshes = new Mesh[3];
        string[] rarities = { "Common", "Uncommon", "Rare" };
        Color[] colors = { Color.white, new Color(0.3f, 1f, 0.3f), Color.yellow };
        machine.launchTypes = new CharacterLauncherMachine.LaunchType[3];
        for (int i = 0; i < 3; i++)
        {
            machine.topCapsuleMeshes[i] = new Mesh { name = "CapsuleTop" + i };
            machine.bottomCapsuleMeshes[i] = new Mesh { name = "CapsuleBottom" + i };
            machine.launchTypes[i] = new CharacterLauncherMachine.LaunchType
            {
                wedgeMesh = new Mesh { name = "Wedge" + rarities[i] },
                wedgeMeshInverted = new Mesh { name = "WedgeInverted" + rarities[i] },
                color = colors[i],
                rarityTranslation = new TranslationReference(rarities[i], true),
            };
        }

        // The launcher objects get their own camera pair, separate from the machine's three.
        machine.launcherObjects = Child(t, "LauncherObjects").gameObject.AddComponent<LauncherObjects>();
        machine.launcherObjects.cameraPosition = Child(machine.launcherObjects.transform, "LaunchCameraPosition", new Vector3(5f, 3f, 2f));
        machine.launcherObjects.cameraLookat = Child(machine.launcherObjects.transform, "LaunchCameraLookat", new Vector3(0f, 2f, 10f));

        // Before a launch: buy, free launch (ad), back, tip; the tip popup over it.
        machine.initialUICanvas = Child(t, "LauncherUI").gameObject;
        Transform ui = machine.initialUICanvas.transform;
        // Both purchase buttons call PurchaseLaunch and are gathered into purchaseButtons once the
        // retry screen is built.
        MeshButton buy = Button(ui, "LauncherBuyButton", machine.PurchaseLaunch);
        // The ad manager keeps the button's GameObject, not the MeshButton; both launcher ad
        // buttons call WatchAd.
        game.yodo1AdManager.adButtonObj = Button(Child(ui, "LauncherAdHolder"), "LauncherAdButton", WatchAd).gameObject;
        // Only the first screen's back button also responds to Escape; the retry screen's back
        // button has no key.
        Button(ui, "LauncherBackButton", machine.BackPressed).respondToKey = KeyCode.Escape;
        Button(ui, "LauncherTipButton", machine.openLauncherTip);
        GameObject tip = Child(t, "LauncherTip").gameObject;
        // The tip starts hidden, and the settings menu's singleton is handed the popup to show.
        tip.SetActive(false);
        Yodo1SettingMenu.Instance.launcherTipPopup = tip;

        // After a launch: what was won, continue, buy again, free retry (ad), back.
        Transform after = Child(t, "LauncherRetryUI");
        // Each result text starts hidden; State tells what the last launch gave by which of them
        // are active.
        machine.newPieceText = HiddenText(after, "NewPieceText");
        machine.oldPieceText = HiddenText(after, "OldPieceText");
        machine.unlockedCharacterText = HiddenText(after, "UnlockedCharacterText");
        machine.unlockedCharacterRarityText = HiddenText(after, "UnlockedCharacterRarityText");
        machine.unlockedCharacterAmountText = HiddenText(after, "UnlockedCharacterAmountText");
        machine.coinsAwardedText = HiddenText(after, "CoinsAwardedText");
        Button(after, "LauncherContinueButton", machine.ContinuePressed);
        MeshButton buyAgain = Button(after, "LauncherRetryBuyButton", machine.PurchaseLaunch);
        game.yodo1AdManager.adButtonRetryObj = Button(Child(after, "RetryAdHolder"), "LauncherRetryAdButton", WatchAd).gameObject;
        Button(after, "LauncherRetryBackButton", machine.BackPressed);
        machine.purchaseButtons = new[] { buy, buyAgain };

        // Clips are registered before activation, so they exist before the Animator first runs.
        RegisterClips();
        go.SetActive(true);
    }

    /// <summary>
    /// The animator's states, each a clip under its state's or trigger's name (times in seconds).
    /// </summary>
    static void RegisterClips()
    {
        // StartLaunch fires its event at 0 s and eases the launch camera blend from 0 to 1 over 1
        // s.
        AnimationClip start = new AnimationClip { name = "StartLaunch" };
        start.AddEvent(0f, "StartLaunch");
        start.AddFieldCurve("CharacterLauncherMachine", "animatedAmountToAnimatableCamera", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        Animator.RegisterClip("StartLaunch", start);

        AnimationClip selected = new AnimationClip { name = "LauncherSelected" };
        // The launch camera stays at 1 for 2 s and the inversion goes 1 to 0 over the first
        // second. The grounded camera eases in between 1 s and 2 s, starting just as HitPlayer
        // fires at 1 s. The final camera, slice and coin fields are held at 0.
        selected.AddFieldCurve("CharacterLauncherMachine", "animatedAmountToAnimatableCamera", AnimationCurve.Linear(0f, 1f, 2f, 1f));
        selected.AddFieldCurve("CharacterLauncherMachine", "shouldSelectedBeInverted", AnimationCurve.Linear(0f, 1f, 1f, 0f));
        selected.AddFieldCurve("CharacterLauncherMachine", "animatedAmountToGroundedCamera", AnimationCurve.EaseInOut(1f, 0f, 2f, 1f));
        selected.AddFieldCurve("CharacterLauncherMachine", "animatedAmountToFinalCamera", AnimationCurve.Linear(0f, 0f, 2f, 0f));
        selected.AddFieldCurve("CharacterLauncherMachine", "spawnUnlockedSlice", AnimationCurve.Linear(0f, 0f, 2f, 0f));
        selected.AddFieldCurve("CharacterLauncherMachine", "spawnCoinRewards", AnimationCurve.Linear(0f, 0f, 2f, 0f));
        selected.AddEvent(1f, "HitPlayer");
        Animator.RegisterClip("LauncherSelected", selected);
        // One clip under two state names, so a good and an ordinary selection animate the same.
        Animator.RegisterClip("GoodLauncherSelected", selected);

        AnimationClip open = new AnimationClip { name = "OpenCapsule" };
        // OpenCapsule eases in the final camera over 1 s and holds the slice and coin fields at 1.
        // The sound plays at 0.5 s, and LaunchFinished fires at 2 s, when the curves end.
        open.AddFieldCurve("CharacterLauncherMachine", "animatedAmountToFinalCamera", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        open.AddFieldCurve("CharacterLauncherMachine", "spawnUnlockedSlice", AnimationCurve.Linear(0f, 1f, 2f, 1f));
        open.AddFieldCurve("CharacterLauncherMachine", "spawnCoinRewards", AnimationCurve.Linear(0f, 1f, 2f, 1f));
        open.AddEvent(0.5f, "PlayOpenCapsuleSound");
        open.AddEvent(2f, "LaunchFinished");
        Animator.RegisterClip("OpenCapsule", open);
    }

    /// <summary>
    /// The machine's line after each command while it is in: coins, whether a launch runs, the
    /// chosen launch type and what the last launch gave (a new part with its rarity).
    /// </summary>
    public static string State()
    {
        CharacterLauncherMachine machine = Game.Instance.launcherMachine;
        // Null when there is no machine or the game is not in launcher select.
        if (machine == null || !Game.Instance.IsInLauncherSelect)
        {
            return null;
        }
        // The prize is the unlocked text's translation, then a space and the rarity's translation
        // when that text is shown; with the unlocked text hidden it is "-".
        string rarity = machine.unlockedCharacterRarityText.gameObject.activeSelf ? " " + machine.unlockedCharacterRarityText.translationKey.Translation : "";
        string prize = machine.unlockedCharacterText.gameObject.activeSelf ? machine.unlockedCharacterText.translationKey.Translation + rarity : "-";
        // Coins awarded show only while their text is active, else "-".
        string coins = machine.coinsAwardedText.gameObject.activeSelf ? machine.coinsAwardedText.numberToInsert.ToString() : "-";
        return string.Format(CultureInfo.InvariantCulture, "launcher: coins={0} launching={1} type={2} prize={3} new={4} coinsAwarded={5} canBuy={6}",
            Inventory.Instance.Coins.Value, machine.hasStartedLaunch, machine.launcherObjects.selectedType, prize,
            machine.newPieceText.gameObject.activeSelf, coins, machine.CanAfford);
    }

    static FontRenderer HiddenText(Transform parent, string name)
    {
        FontRenderer text = Text(parent, name);
        text.gameObject.SetActive(false);
        return text;
    }

    // A free launch is the reward of a watched ad.
    static void WatchAd()
    {
        Game.Instance.yodo1AdManager.showVideo("ADPOSITION_GACHA");
    }

    static AudioClip Clip(string name)
    {
        // 4410 mono samples at 44100 Hz make a 0.1 s silent clip, not streamed.
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }
}
