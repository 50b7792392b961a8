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

    // The timed activity's buttons: icons, colours, the revive countdown's tick.
    public Mesh Yodo1ActivityCharacterSelect;
    public Mesh Yodo1ActivityPresentSingle;
    public Mesh Yodo1UIButtonIconVIP;
    public Mesh Yodo1UIButtonIconAdForRevive;
    public Mesh Yodo1UIButtonIconAdForPresent;
    public Color Yodo1ActivityCostumeColor = new Color(0.9f, 0.2f, 0.2f);
    public Color Yodo1ActivityButtonMainColor = new Color(0.2f, 0.7f, 0.3f);
    public Color Yodo1SubscriptionButtonMainColor = new Color(1f, 0.8f, 0.2f);
    public Color Yodo1SubscriptionButtonBorderColor = new Color(0.6f, 0.4f, 0.1f);
    public AudioClip reviveCountDownSound;

    // Characters: the material of unnamed parts, the fade-out look, the footprint outline.
    public Material characterMaterial;
    public Shader centerCutoutShader;
    public Texture ditherTexture;
    public Mesh FootStepEffectMesh;
    public Material footEffectMaterial;
    // Every character of the game (the shop grants and checks their parts).
    public CharacterProperties[] characters
    {
        get
        {
            CharacterProperties[] all = new CharacterProperties[CharacterProperties.NumCharacters];
            for (int i = 0; i < all.Length; i++)
            {
                all[i] = CharacterProperties.GetCharacterProperties(i);
            }
            return all;
        }
    }

    // The material of the level's baked meshes, the paver meshes by colour.
    public Material levelMaterial;
    public Mesh[] PavementMesh = new Mesh[0];

    // The world select: the play and shop icons of its play button and the worlds' in-app
    // products.
    [System.Serializable]
    public class SteppyIAP
    {
        public string productID;
    }

    public Mesh UIButtonPlayIcon;
    public Mesh UIButtonShopIcon;
    public SteppyIAP[] steppyiaps = new SteppyIAP[0];

    void Awake()
    {
        Instance = this;
    }

    // The characters of one rarity that the prize machine can give, in list order.
    public class CharacterCollection
    {
        public System.Collections.Generic.List<CharacterProperties> list = new System.Collections.Generic.List<CharacterProperties>();
    }

    System.Collections.Generic.Dictionary<int, CharacterCollection> rarityCollections;

    public CharacterCollection GetCharacterRarityCollection(int rarity)
    {
        if (rarityCollections == null)
        {
            rarityCollections = new System.Collections.Generic.Dictionary<int, CharacterCollection>();
        }
        CharacterCollection collection;
        if (!rarityCollections.TryGetValue(rarity, out collection))
        {
            collection = new CharacterCollection();
            foreach (CharacterProperties character in characters)
            {
                if (character.rarity == rarity && character.canBeUnlockedInLauncher)
                {
                    collection.list.Add(character);
                }
            }
            rarityCollections.Add(rarity, collection);
        }
        return collection;
    }

    // The arrows' text colours, the swooshes of a switch between part and set selection, and the
    // gender button's icons.
    public Color defaultTextOutline = Color.black;
    public Color coinCounterTextOutsideColor = Color.black;
    public Color coinCounterTextInsideColor = new Color(1f, 0.85f, 0.2f);
    public AudioClip uiCameraWooshLeft;
    public AudioClip uiCameraWooshRight;
    public Mesh UIButtonPickMalesIcon;
    public Mesh UIButtonPickFemalesIcon;
}
