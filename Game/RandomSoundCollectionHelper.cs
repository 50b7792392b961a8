/*
 * Extension methods let callers use a RandomSoundCollection reference that may be null: each one
 * forwards to the collection's internal method only when the reference is non-null.
 */
using UnityEngine;

public static class RandomSoundCollectionHelper
{
    public static void PreloadNextClip(this RandomSoundCollection collection)
    {
        if (collection != null)
        {
            collection.__PreloadNextClipInternal();
        }

    }

    /// <summary>
    /// volumeScale defaults to 1 and is passed unchanged to the collection.
    /// </summary>
    public static void PlayNextSound(this RandomSoundCollection collection, AudioMixerType mixerGroup, float volumeScale=1f)
    {
        if (collection != null)
        {
            collection.__PlayNextSoundInternal(mixerGroup, volumeScale);
        }

    }

    public static AudioClip NextSound(this RandomSoundCollection collection)
    {
        if (collection != null)
        {
            return collection.__GetNextSoundToPlayInternal();
        }

        // A null collection yields a null clip, so callers must check before playing it.
        return null;
    }
}
