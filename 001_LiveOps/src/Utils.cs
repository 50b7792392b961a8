/// <summary>
/// Small helpers shared by the game's scripts; the helpers on objects are extension methods.
/// </summary>
public static class Utils
{
    public static bool IsNotNullOrEmpty(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    public static T GetElementOrDefault<T>(this System.Collections.Generic.IList<T> list, int index)
    {
        return index >= 0 && index < list.Count ? list[index] : default(T);
    }

    public static float MinAbsElement(UnityEngine.Vector3 v)
    {
        return UnityEngine.Mathf.Min(UnityEngine.Mathf.Min(UnityEngine.Mathf.Abs(v.x), UnityEngine.Mathf.Abs(v.y)), UnityEngine.Mathf.Abs(v.z));
    }

    // True when the point is in front of the camera and inside its view.
    public static bool IsWorldPointInView(UnityEngine.Camera camera, UnityEngine.Vector3 point)
    {
        UnityEngine.Vector3 v = camera.WorldToViewportPoint(point);
        return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
    }

    // Moves current toward target by at most speed; downward by at most downSpeed unless it is negative.
    public static float MoveUnilateralTowards(float current, float target, float speed, float downSpeed)
    {
        return UnityEngine.Mathf.MoveTowards(current, target, target < current && downSpeed >= 0f ? downSpeed : speed);
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T t = a;
        a = b;
        b = t;
    }

    public static UnityEngine.Vector3 RotateAroundPoint(UnityEngine.Vector3 point, UnityEngine.Quaternion rotation, UnityEngine.Vector3 pivot)
    {
        return pivot + rotation * (point - pivot);
    }

    public static void SetLocalZPosition(this UnityEngine.Transform transform, float z)
    {
        UnityEngine.Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    public static int CeilToInt(this float f)
    {
        return UnityEngine.Mathf.CeilToInt(f);
    }

    public static int RoundToInt(this float f)
    {
        return UnityEngine.Mathf.RoundToInt(f);
    }

    public static int FloorToInt(this float f)
    {
        return UnityEngine.Mathf.FloorToInt(f);
    }

    /// <summary>
    /// Where value lies from a (0) to b (1), not clamped: beyond b gives more than 1.
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float value)
    {
        return a == b ? 0f : (value - a) / (b - a);
    }

    public static void PlayUI(UnityEngine.AudioClip clip, float volume)
    {
        MainCamera.PlaySound(clip, AudioMixerType.UI, volume);
    }
}
