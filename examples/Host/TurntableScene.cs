using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static HostScene;

/// <summary>
/// The character select's part of the scene: the turntable with its inspector fields (its canvas
/// with the info panel, fonts, buy/play, gender, badge, sticker and back buttons, the set arrows,
/// arrow heights, colours, the rubber-band curve, the bars' cube mesh, sounds), the TV remote's row
/// selectables, the gender icons, and the world select's costumes button that opens it. Built
/// inactive and then woken, as a scene file's objects are.
/// </summary>
public static class TurntableScene
{
    public static void Build(Game game)
    {
        GameObject go = new GameObject("CharacterTurnTable");
        go.SetActive(false);
        CharacterTurnTable table = go.AddComponent<CharacterTurnTable>();
        typeof(CharacterTurnTable).GetField("m_distanceBetweenCharacters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(table, 1.2f);
        table.slicesAxis = Vector3.right;
        table.slicesCameraAxis = Vector3.right;
        table.cameraLookat = new Vector3(0f, 1.5f, 0f);
        table.arrowHeights = new[] { 0.75f, 1.75f, 2.75f };
        table.backingColorTints = new[] { Color.white, new Color(0.9f, 0.9f, 0.9f), new Color(0.8f, 0.8f, 0.8f) };
        table.rarityFontColors = new[] { Color.white, new Color(0.3f, 0.9f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.8f) };
        table.playButtonColor = new Color(0.2f, 0.8f, 0.2f);
        table.buyButtonColor = new Color(1f, 0.8f, 0.2f);
        table.premiumButtonColor = new Color(1f, 0.5f, 0f);
        table.pullbackBoundsCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.3f));
        table.cubeMesh = new Mesh { name = "Cube" };
        table.cantBeUnlockedTranslation = new TranslationReference("CharacterCantBeUnlocked");
        table.tickSound = AudioClip.Create("Tick", 441, 1, 44100, false);
        table.clickInSound = AudioClip.Create("ClickIn", 441, 1, 44100, false);
        table.clickOutSound = AudioClip.Create("ClickOut", 441, 1, 44100, false);
        table.changeGenderSound = AudioClip.Create("ChangeGender", 441, 1, 44100, false);

        Transform canvas = Child(go.transform, "CharacterSelectCanvas");
        table.buttonsCanvas = canvas;
        table.topCanvasOffset = Child(canvas, "TopOffset");
        table.unlockCounterText = Text(table.topCanvasOffset, "UnlockCounter");
        RectTransform bottom = Child(canvas, "BottomOffset");
        table.buttonsCanvasOffset = bottom;
        table.characterInfoContainer = Child(bottom, "CharacterInfo");
        table.characterNameAndInfo = Child(table.characterInfoContainer, "NameAndInfo");
        table.selectedCharacterFont = Text(table.characterNameAndInfo, "CharacterName");
        table.shownPurchasableSliceTypesFont = Text(table.characterNameAndInfo, "LockedParts");
        table.shownPurchasableDescriptionFont = Text(table.characterNameAndInfo, "PurchaseDescription");
        table.limitedOfferTag = Text(bottom, "LimitedOfferTag");
        table.leftSetArrowPos = Child(bottom, "LeftSetArrow");
        table.rightSetArrowPos = Child(bottom, "RightSetArrow");
        Transform buttons = Child(bottom, "BottomButtons");
        table.bottomButtons = buttons.gameObject;
        table.buyButton = Button(buttons, "CharacterPlayButton", table.AcceptCharacter);
        table.buyButton.fontRenderers = new[] { Text(table.buyButton.transform, "Price") };
        table.genderChangeButton = Button(buttons, "GenderButton", table.ChangeGender);
        // The project has no badge screen to open.
        table.badgeSelectButton = Button(buttons, "BadgeButton", () => { });
        table.createStickerButton = Button(buttons, "StickerButton", table.CreateSticker);
        Button(buttons, "CharacterBackButton", table.BackoutFromMenu).respondToKey = KeyCode.Escape;

        // The remote's rows, bottom to top, then the whole set; Up and Down go between them.
        Selectable below = null;
        foreach (string name in new[] { "LegsRow", "BodyRow", "HeadRow", "SetsRow" })
        {
            GameObject row = Child(canvas, name).gameObject;
            Selectable selectable;
            if (name == "SetsRow")
            {
                selectable = row.AddComponent<CharacterTurntableSelectableSets>();
            }
            else
            {
                CharacterTurntableSelectableSlot slot = row.AddComponent<CharacterTurntableSelectableSlot>();
                slot.sliceType = name == "LegsRow" ? 0 : name == "BodyRow" ? 1 : 2;
                selectable = slot;
            }
            selectable.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = below };
            if (below != null)
            {
                Navigation belowNavigation = below.navigation;
                belowNavigation.selectOnUp = selectable;
                below.navigation = belowNavigation;
            }
            below = selectable;
        }

        // The game's font, which the arrows are drawn with.
        PCFFont font = new GameObject("PCFFont").AddComponent<PCFFont>();
        font.sharedMaterial = NewMaterial("Font");
        GlobalReferences refs = GlobalReferences.Instance;
        refs.UIButtonPickMalesIcon = new Mesh { name = "PickMales" };
        refs.UIButtonPickFemalesIcon = new Mesh { name = "PickFemales" };

        go.SetActive(true);
        game.characterTurnTable = table;

        // The world select's costumes button (the activity's part puts it there) also notes where
        // character select was opened from.
        game.worldSelectMenu.buttonsContainer.Find("Costumes").GetComponent<MeshButton>().onClick.AddListener(() => table.enteredFromWorldSelect = true);
    }

    /// <summary>
    /// Character select as shown (each row's character and where it lands, the saved selection,
    /// the gender, the name, the locked parts text and the buy or play button), or null when the
    /// turntable is not shown.
    /// </summary>
    public static string State()
    {
        CharacterTurnTable table = Game.Instance != null ? Game.Instance.characterTurnTable : null;
        if (table == null || Game.Instance.characterSelectMenuAmount <= 0f || table.scrollStates[0] == null)
        {
            return null;
        }
        string rows = "";
        string saved = "";
        foreach (CharacterTurnTable.SliceScrollState row in table.scrollStates)
        {
            CharacterSliceProperties slice = row.willLandAtSlice;
            rows += string.Format(CultureInfo.InvariantCulture, " {0}{1}", slice != null ? slice.characterProperties.name : "-", slice != null && slice.isUnlocked ? "" : "(locked)");
            CharacterProperties savedCharacter = CharacterProperties.GetCharacterProperties(row.savedIndex.Value);
            saved += (saved.Length > 0 ? "," : "") + (savedCharacter != null ? savedCharacter.name : "-");
        }
        MeshButton button = table.buyButton;
        string buttonText = button.icon == GlobalReferences.Instance.UIButtonPlayIcon ? "Play"
            : button.fontRenderers[0].enabled ? "Buy " + button.fontRenderers[0].ActualText : "Buy";
        return string.Format(CultureInfo.InvariantCulture, "turntable: rows{0} saved={1} female={2} name={3} locked={4} button={5}",
            rows, saved, Inventory.Instance.BeFemale.Bool, Shown(table.selectedCharacterFont), Shown(table.shownPurchasableSliceTypesFont), buttonText);
    }
}
