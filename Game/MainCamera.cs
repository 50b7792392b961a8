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

    // A camera state that replaces the camera's own for one frame; the prize
    // machine sets it again each frame it wants it.
    public static CameraState overrideCameraState;

    void Update()
    {
        overrideCameraState = null;
    }

    void LateUpdate()
    {
        if (overrideCameraState != null)
        {
            transform.position = Vector3.Lerp(overrideCameraState.pos, transform.position, overrideCameraState.drag);
            transform.rotation = Quaternion.Slerp(overrideCameraState.rot, transform.rotation, overrideCameraState.drag);
            Instance.fieldOfView = overrideCameraState.fov;
        }
    }
}

/// <summary>
/// Where the camera is, where it looks and its field of view; drag is the share of the camera's
/// current place kept each frame (0 goes straight there).
/// </summary>
public class CameraState
{
    public float drag;
    public Vector3 pos;
    public Quaternion rot = Quaternion.identity;
    public float fov = 60f;
}
