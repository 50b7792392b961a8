using UnityEngine;

/// <summary>
/// Sits on the main camera: gives the game that camera, its position, and plays one-shot sounds
/// from it, one AudioSource per mixer group.
/// </summary>
public class MainCamera : MonoBehaviour
{
    public static Camera Instance { get; private set; }

    static AudioSource[] sources;

    public static Vector3 InstancePos
    {
        get { return Instance.transform.position; }
        set { Instance.transform.position = value; }
    }

    void Awake()
    {
        Instance = GetComponent<Camera>();
        sources = new AudioSource[System.Enum.GetValues(typeof(AudioMixerType)).Length];
        for (int i = 0; i < sources.Length; ++i)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
        }
    }

    public static void PlaySound(AudioClip clip, AudioMixerType mixerType, float volume = 1f)
    {
        if (clip != null && sources != null)
        {
            sources[(int)mixerType].PlayOneShot(clip, volume);
        }
    }
}
