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
}
