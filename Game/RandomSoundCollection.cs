using UnityEngine;

/// <summary>
/// A set of clips of which one, picked at random, plays each time. The next clip is picked ahead
/// so that it can be preloaded before it plays.
/// </summary>
public class RandomSoundCollection : ScriptableObject
{
    public AudioClip[] clips;

    int nextIndex = -1;

    AudioClip PeekNextClip()
    {
        if (clips == null || clips.Length == 0)
        {
            return null;
        }
        if (nextIndex < 0)
        {
            nextIndex = Random.Range(0, clips.Length);
        }
        return clips[nextIndex];
    }

    public void __PreloadNextClipInternal()
    {
        AudioClip clip = PeekNextClip();
        if (clip != null)
        {
            clip.LoadAudioData();
        }
    }

    public AudioClip __GetNextSoundToPlayInternal()
    {
        AudioClip clip = PeekNextClip();
        nextIndex = -1;
        return clip;
    }

    public void __PlayNextSoundInternal(AudioMixerType mixerGroup, float volumeScale)
    {
        MainCamera.PlaySound(__GetNextSoundToPlayInternal(), mixerGroup, volumeScale);
    }
}
