using UnityEngine;

/// <summary>
/// A character slot of a shop pack's preview prefab: the character the pack gives in this slot.
/// </summary>
public class Yodo1ShopIAPItme : MonoBehaviour
{
    public CharacterProperties characterToCreate;
}
