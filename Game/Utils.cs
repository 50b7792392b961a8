using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts; the helpers on objects are extension methods.
/// </summary>
public static class Utils
{
    public static bool IsNotNullOrEmpty(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    public static float MinAbsElement(Vector3 v)
    {
        return Mathf.Min(Mathf.Min(Mathf.Abs(v.x), Mathf.Abs(v.y)), Mathf.Abs(v.z));
    }

    // True when the point is in front of the camera and inside its view.
    public static bool IsWorldPointInView(Camera camera, Vector3 point)
    {
        Vector3 v = camera.WorldToViewportPoint(point);
        return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
    }

    // Moves current toward target by at most speed; downward by at most downSpeed unless it is negative.
    public static float MoveUnilateralTowards(float current, float target, float speed, float downSpeed)
    {
        return Mathf.MoveTowards(current, target, target < current && downSpeed >= 0f ? downSpeed : speed);
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T t = a;
        a = b;
        b = t;
    }

    public static Vector3 RotateAroundPoint(Vector3 point, Quaternion rotation, Vector3 pivot)
    {
        return pivot + rotation * (point - pivot);
    }

    public static void SetLocalZPosition(this Transform transform, float z)
    {
        Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    public static int CeilToInt(this float f)
    {
        return Mathf.CeilToInt(f);
    }

    public static int RoundToInt(this float f)
    {
        return Mathf.RoundToInt(f);
    }

    public static int FloorToInt(this float f)
    {
        return Mathf.FloorToInt(f);
    }

    /// <summary>
    /// Where value lies from a (0) to b (1), not clamped: beyond b gives more than 1.
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float value)
    {
        return a == b ? 0f : (value - a) / (b - a);
    }

    public static void PlayUI(this AudioClip clip, float volume)
    {
        MainCamera.PlaySound(clip, AudioMixerType.UI, volume);
    }

    public static bool IsAbout(float a, float b, float tolerance = 0.0001f)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    public static bool IsAbout(Vector3 a, Vector3 b, float tolerance)
    {
        return (a - b).sqrMagnitude <= tolerance * tolerance;
    }

    public static float LinearInverse(float x)
    {
        return 1f - x;
    }

    public static bool IsValidVector(Vector3 v)
    {
        return !float.IsNaN(v.x + v.y + v.z) && !float.IsInfinity(v.x + v.y + v.z);
    }

    public static Vector3 ClampMagnitude(Vector3 v, float maxLength)
    {
        return Vector3.ClampMagnitude(v, maxLength);
    }

    /// <summary>
    /// The rotation that turns from into to: from * RotationBetween(from, to) == to.
    /// </summary>
    public static Quaternion RotationBetween(Quaternion from, Quaternion to)
    {
        return Quaternion.Inverse(from) * to;
    }

    public static void SetLocalXPosition(Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    /// <summary>
    /// The names from the root down, joined by '/'.
    /// </summary>
    public static string GetPath(Transform transform)
    {
        return transform.parent == null ? transform.name : GetPath(transform.parent) + "/" + transform.name;
    }

    public static T GetOrCreateComponent<T>(Transform transform) where T : Component
    {
        T component = transform.GetComponent<T>();
        return component != null ? component : transform.gameObject.AddComponent<T>();
    }

    public static Mesh GetMesh(Transform transform)
    {
        MeshFilter filter = transform.GetComponent<MeshFilter>();
        return filter != null ? filter.sharedMesh : null;
    }

    /// <summary>
    /// A new array with item after the elements; a null array counts as empty.
    /// </summary>
    public static T[] Append<T>(T[] array, T item)
    {
        List<T> list = array != null ? new List<T>(array) : new List<T>();
        list.Add(item);
        return list.ToArray();
    }

    /// <summary>
    /// The first descendant of that name, depth first, or null.
    /// </summary>
    public static Transform FindDescendant(Transform transform, string name)
    {
        foreach (Transform child in transform.AllChildrenTransformsRecursive())
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }

    public static IEnumerable<Transform> AllChildrenTransformsRecursive(this Transform transform)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            yield return child;
            foreach (Transform descendant in child.AllChildrenTransformsRecursive())
            {
                yield return descendant;
            }
        }
    }

    public static Transform FindDirectChildWithNameStartingWith(this Transform transform, string start)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.StartsWith(start))
            {
                return transform.GetChild(i);
            }
        }
        return null;
    }

    public static T GetElementOrDefault<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count ? list[index] : default(T);
    }

    public static T GetLastElementOrDefault<T>(this IList<T> list)
    {
        return list != null && list.Count > 0 ? list[list.Count - 1] : default(T);
    }

    public static T GetClampedElementOrDefault<T>(this IList<T> list, int index)
    {
        return list.Count == 0 ? default(T) : list[Mathf.Clamp(index, 0, list.Count - 1)];
    }

    public static Vector3 GetTranslation(Matrix4x4 m)
    {
        return m.GetColumn(3);
    }

    public static Quaternion GetRotation(Matrix4x4 m)
    {
        return m.rotation;
    }

    public static Vector3 GetScale(Matrix4x4 m)
    {
        return m.lossyScale;
    }

    /// <summary>
    /// The transform's local pose as a matrix; identity for none.
    /// </summary>
    public static Matrix4x4 GetLocalTransformMatrix(Transform transform)
    {
        return transform == null ? Matrix4x4.identity : Matrix4x4.TRS(transform.localPosition, transform.localRotation, transform.localScale);
    }

    public static void SetLocalTransformMatrix(Transform transform, Matrix4x4 m)
    {
        transform.localPosition = GetTranslation(m);
        transform.localRotation = GetRotation(m);
        transform.localScale = GetScale(m);
    }

    // A value from 0 up to 1.
    public static float NextUnilateral(System.Random rand)
    {
        return (float)rand.NextDouble();
    }

    public static void DestroyObject(GameObject go, bool immediate)
    {
        if (immediate)
        {
            Object.DestroyImmediate(go);
        }
        else
        {
            Object.Destroy(go);
        }
    }

    // A component's whole object.
    public static void DestroyObject(Component component, bool immediate)
    {
        DestroyObject(component.gameObject, immediate);
    }

    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    public static bool IsNullOrEmpty<T>(T[] array)
    {
        return array == null || array.Length == 0;
    }

    public static float Abs(float f)
    {
        return f < 0 ? -f : f;
    }

    public static bool IsFinite(this float f)
    {
        return !float.IsNaN(f) && !float.IsInfinity(f);
    }

    /// <summary>
    /// Where value lies from a (0) to b (1), clamped: Mathf.InverseLerp(a, b, value).
    /// </summary>
    public static float InverseLerp(this float value, float a, float b)
    {
        return Mathf.InverseLerp(a, b, value);
    }

    /// <summary>
    /// The child of that name directly under the transform (not deeper), or null.
    /// </summary>
    public static Transform FindDirectChild(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == name)
            {
                return transform.GetChild(i);
            }
        }
        return null;
    }

    public static int IndexOf<T>(T[] array, T item)
    {
        return System.Array.IndexOf(array, item);
    }

    /// <summary>
    /// The remainder that is never negative: Mod(-1, 3) is 2.
    /// </summary>
    public static int Mod(int value, int divisor)
    {
        int remainder = value % divisor;
        return remainder < 0 ? remainder + divisor : remainder;
    }

    public static float Squared(float f)
    {
        return f * f;
    }

    /// <summary>
    /// Moves an amount between 0 and 1 toward 1 (target true) or 0 by at most maxDelta.
    /// </summary>
    public static float MoveUnilateralTowards(float current, bool target, float maxDelta)
    {
        return Mathf.MoveTowards(current, target ? 1f : 0f, maxDelta);
    }

    public static float Sign(bool positive)
    {
        return positive ? 1f : -1f;
    }

    public static float Min(float a, float b)
    {
        return a < b ? a : b;
    }

    /// <summary>
    /// numerator / denominator, or 1 when the denominator is 0.
    /// </summary>
    public static float SafeRatio1(float numerator, float denominator)
    {
        return denominator == 0f ? 1f : numerator / denominator;
    }

    /// <summary>
    /// The array at the new length: kept elements stay, new ones are default; null counts as empty.
    /// </summary>
    public static T[] Resize<T>(T[] array, int newLength)
    {
        System.Array.Resize(ref array, newLength);
        return array;
    }

    public static T RandomElement<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static Vector2 GetXY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// True when the event system's selected object is this selectable's; false for none.
    /// </summary>
    public static bool IsCurrentlySelected(UnityEngine.UI.Selectable selectable)
    {
        return selectable != null && UnityEngine.EventSystems.EventSystem.current != null
            && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == selectable.gameObject;
    }
}
