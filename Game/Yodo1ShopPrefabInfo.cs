using UnityEngine;

/// <summary>
/// On a shop pack's preview prefab: the anchors for its badges and the optional revive desk,
/// badge board and chest, which the shop menu shows as the pack says.
/// </summary>
public class Yodo1ShopPrefabInfo : MonoBehaviour
{
    public GameObject badgeFront;
    public GameObject badgeLeft;
    public GameObject badgeRight;
    public GameObject badgePos;
    public GameObject item_revive;
    public GameObject chest;
}
