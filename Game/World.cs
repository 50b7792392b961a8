using UnityEngine;

/// <summary>
/// The world being played: its look and sound settings for the pavement.
/// </summary>
public class World : MonoBehaviour
{
    /// <summary>
    /// Step sounds for pavers of a custom colour: the sounds at a crack's customPaverColorIndex
    /// play for a foot landing on the paver after that crack.
    /// </summary>
    [System.Serializable]
    public class PaverSounds
    {
        public RandomSoundCollection[] heelSounds = new RandomSoundCollection[0];
        public RandomSoundCollection[] toeSounds = new RandomSoundCollection[0];

        public bool HasCustom(Crack crack)
        {
            return Utils.GetElementOrDefault(heelSounds, crack.customPaverColorIndex) != null || Utils.GetElementOrDefault(toeSounds, crack.customPaverColorIndex) != null;
        }

        public void Preload(Crack crack)
        {
            RandomSoundCollectionHelper.PreloadNextClip(Utils.GetElementOrDefault(heelSounds, crack.customPaverColorIndex));
            RandomSoundCollectionHelper.PreloadNextClip(Utils.GetElementOrDefault(toeSounds, crack.customPaverColorIndex));
        }

        public void PlayHeel(Crack crack)
        {
            RandomSoundCollectionHelper.PlayNextSound(Utils.GetElementOrDefault(heelSounds, crack.customPaverColorIndex), AudioMixerType.Foley);
        }

        public void PlayToe(Crack crack)
        {
            RandomSoundCollectionHelper.PlayNextSound(Utils.GetElementOrDefault(toeSounds, crack.customPaverColorIndex), AudioMixerType.Foley);
        }
    }

    public static World Instance { get; private set; }

    public WorldType worldType;
    // No red outline on a footprint over a crack or under a lifted foot.
    public bool noRedStepEffect;
    // No footprint outlines at all.
    public bool noStepEffects;
    public PaverSounds paverSounds = new PaverSounds();

    void Awake()
    {
        Instance = this;
    }

    // Where the active mission's distance counts from in this world, and the distance of the last
    // checkpoint reached in it.
    public InventoryItem MissionDistance
    {
        get { return Inventory.Instance.GetItem("MissionDistance" + (int)worldType); }
    }

    public InventoryItem LastCheckpointDistance
    {
        get { return Inventory.Instance.GetItem("LastCheckpointDistance" + (int)worldType); }
    }

    // The list of worlds, what the menu shows of each, its unlock state.

    /// <summary>
    /// A world's lighting through the day; the world select menu shows its midday.
    /// </summary>
    [System.Serializable]
    public class Weather
    {
        public TimeOfDay midday = new TimeOfDay();
    }

    [System.Serializable]
    public class TimeOfDay
    {
        public Steppy.LightingState settings;
    }

    public Weather[] weathers = { new Weather() };
    public TranslationReference title = new TranslationReference();
    public TranslationReference info = new TranslationReference();
    public TranslationReference unlockRequirement = new TranslationReference();
    // The distance to reach for the unlock; the menu shows what is still missing.
    public int unlockRequirementInsertNumber;
    // The achievement that unlocks this world; none means unlocked from the start.
    public string achievementId;
    public Mesh minimapMesh;
    public Vector3 minimapMeshOffset;

    static World[] s_worlds;

    /// <summary>
    /// Every world prefab under Resources "Worlds", ordered by worldType, so a world's index is
    /// its type.
    /// </summary>
    public static World[] worlds
    {
        get
        {
            if (s_worlds == null || s_worlds.Length == 0 || s_worlds[0] == null)
            {
                s_worlds = Resources.LoadAll<World>("Worlds");
                System.Array.Sort(s_worlds, (a, b) => a.worldType.CompareTo(b.worldType));
            }
            return s_worlds;
        }
    }

    /// <summary>
    /// The number of worlds that can always be chosen: every world but the activity's, which
    /// lies past them.
    /// </summary>
    public static int worldsLength
    {
        get
        {
            int count = 0;
            foreach (World world in worlds)
            {
                if (!world.isActivityWorldType(world.worldType))
                {
                    ++count;
                }
            }
            return count;
        }
    }

    public static World GetWorldForType(WorldType type)
    {
        foreach (World world in worlds)
        {
            if (world.worldType == type)
            {
                return world;
            }
        }
        return null;
    }

    /// <summary>
    /// True for the timed activity's world. AllWorlds asks about the world selected to play: the one
    /// loaded, and already the next one while world select's play reloads the scene
    /// (Yodo1ActivityControl.restart runs then).
    /// </summary>
    public bool isActivityWorldType(WorldType type)
    {
        if (type == WorldType.AllWorlds)
        {
            type = (WorldType)Inventory.Instance.SelectedWorldType.Value;
        }
        return type == WorldType.Yodo1Activity;
    }

    public bool IsUnlocked()
    {
        return string.IsNullOrEmpty(achievementId) || Achievements.Instance.GetAchievementById(achievementId).unlockedSaveValue.Bool;
    }

    public bool IsUnlockedOrIsCurrentChallengeWorld()
    {
        return IsUnlocked() || SteppyChallenges.currentChallengeInfo.world == this;
    }

    // Saved per world type, so it holds for every copy of the world.
    public bool HasBeenSeen
    {
        get { return Inventory.Instance.GetItem("WorldSeen_" + worldType).Bool; }
        set { Inventory.Instance.GetItem("WorldSeen_" + worldType).Bool = value; }
    }

    // An unlocked world the player has not looked at yet.
    public bool ShouldShowNewIndicator
    {
        get { return !HasBeenSeen && IsUnlocked(); }
    }

    // Pavers left undrawn, the checkpoint's tagged asset, where it stands
    // on its paver and the distance before which none spawn, the race track's opponent lanes.
    public bool noPaverDrawing;
    public string checkpointAsset = "Checkpoint";
    public Vector3 checkpointOffset;
    public int disableCheckpointSpawnsBeforeDistance;
    public float opponentPlayerOffset = 1.5f;
}
