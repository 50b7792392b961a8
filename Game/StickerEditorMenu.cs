using UnityEngine;

/// <summary>
/// The sticker editor screen; while it is open it can hold the character's bodies still.
/// </summary>
public class StickerEditorMenu : MonoBehaviour
{
    public bool makeBodiesKinematic;
}
