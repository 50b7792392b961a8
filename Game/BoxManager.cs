using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's collision boxes: AddBox takes a box from the pool (or makes one) and places it,
/// ReleaseBox puts it back, switched off, for the next chunk.
/// </summary>
public class BoxManager : MonoBehaviour
{
    static BoxManager instance;

    public static BoxManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("BoxManager").AddComponent<BoxManager>();
            }
            return instance;
        }
    }

    readonly Stack<BoxCollider> pool = new Stack<BoxCollider>();

    /// <summary>
    /// A box under parent at the local pose m, raised by extraHeight on top (props get tall walls
    /// that a falling body cannot pass over).
    /// </summary>
    public BoxCollider AddBox(Transform parent, int layer, string tag, Matrix4x4 m, Vector3 center, Vector3 size, float extraHeight)
    {
        BoxCollider box = pool.Count > 0 ? pool.Pop() : new GameObject("Box").AddComponent<BoxCollider>();
        box.gameObject.layer = layer;
        box.gameObject.tag = tag;
        box.transform.SetParent(parent, worldPositionStays: false);
        Utils.SetLocalTransformMatrix(box.transform, m);
        box.center = center + Vector3.up * (extraHeight * 0.5f);
        box.size = size + Vector3.up * extraHeight;
        box.gameObject.SetActive(value: true);
        return box;
    }

    public void ReleaseBox(Transform box)
    {
        box.gameObject.SetActive(value: false);
        box.SetParent(transform, worldPositionStays: false);
        pool.Push(box.GetComponent<BoxCollider>());
    }
}
