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

    // Characters: the material of unnamed parts, the fade-out look, the footprint outline.
    public Material characterMaterial;
    public Shader centerCutoutShader;
    public Texture ditherTexture;
    public Mesh FootStepEffectMesh;
    public Material footEffectMaterial;

    void Awake()
    {
        Instance = this;
    }
}
