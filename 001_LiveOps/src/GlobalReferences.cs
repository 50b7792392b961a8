using UnityEngine;

/// <summary>
/// The scene's one holder of shared assets (meshes, materials, colours, sounds), filled in the
/// inspector and reached through Instance.
/// </summary>
public class GlobalReferences : MonoBehaviour
{
    public static GlobalReferences Instance { get; private set; }

    public Material defaultMaterial;
    public Material defaultWorldMaterial;
    public Texture blankTexture;

    public AudioClip buttonDownSound;
    public AudioClip buttonUpSound;

    public Color defaultButtonColour = Color.white;
    public Color disabledButtonColour = Color.gray;
    public Color defaultButtonBorderColour = Color.black;
    public Color disabledButtonBorderColour = Color.gray;
    public Color flashingButtonBorderColor = Color.white;

    public Mesh UIButtonLeft;
    public Mesh UIButtonMiddle;
    public Mesh UIButtonRight;
    public Mesh UIButtonBorderLeft;
    public Mesh UIButtonBorderMiddle;
    public Mesh UIButtonBorderRight;
    public Mesh UIButtonTVOSMenu;

    void Awake()
    {
        Instance = this;
    }
}
