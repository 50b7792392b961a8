/// <summary>
/// The mixer group a sound plays through.
/// </summary>
public enum AudioMixerType
{
    UI,
    Foley
}
