using UnityEngine;

/// <summary>
/// Sits on an attachment prefab (hat, bag, ...) and knows the character slice it was put on.
/// </summary>
public class CharacterAttachement : MonoBehaviour
{
    public CharacterSlice parentSlice;

    public void SetParentSlice(CharacterSlice slice)
    {
        parentSlice = slice;
    }
}
