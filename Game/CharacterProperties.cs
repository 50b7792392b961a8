using System;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One character of the game: its name, its three slices' data, its shop products, how it is
/// unlocked and its rarity. The list is the data file Resources/CharacterProperties, read once;
/// a character's index is its place in that list.
/// </summary>
[Serializable]
public class CharacterProperties
{
    /// <summary>
    /// Rarity is a number: 0 the commonest, each higher value rarer. invalid marks a character
    /// that has no rarity (never given by the launcher).
    /// </summary>
    public static class Rarity
    {
        public const int invalid = -1;
    }

    public string name;
    public LegsSliceProperties legs;
    public BodySliceProperties body;
    public HeadSliceProperties head;
    public string baseProductName;
    public string premiumProductName;
    // The product of each locked combination of slices: index bit j set means slice type j.
    public string[] lockedCombinationProductNames = new string[0];
    public bool unlockedByDefault;
    public bool hasBeenPurchased;
    public bool canBeUnlockedInLauncher = true;
    public int rarity;
    [NonSerialized]
    public int characterIndex;

    static CharacterProperties[] characters;

    static CharacterProperties[] all
    {
        get
        {
            if (characters == null)
            {
                TextAsset data = Resources.Load<TextAsset>("CharacterProperties");
                characters = JsonSerializer.Deserialize<CharacterProperties[]>(data.text, new JsonSerializerOptions { IncludeFields = true });
                for (int i = 0; i < characters.Length; i++)
                {
                    characters[i].characterIndex = i;
                    for (int type = 0; type < CharacterSlice.NumSliceTypes; type++)
                    {
                        characters[i].GetPropertiesForSliceType((CharacterSlice.Type)type).characterProperties = characters[i];
                    }
                }
            }
            return characters;
        }
    }

    public static int NumCharacters
    {
        get { return all.Length; }
    }

    public static CharacterProperties GetCharacterProperties(int characterIndex)
    {
        return characterIndex >= 0 && characterIndex < all.Length ? all[characterIndex] : null;
    }

    public static CharacterProperties GetCharacterProperties(string characterName)
    {
        return Array.Find(all, character => character.name == characterName);
    }

    public CharacterSliceProperties GetPropertiesForSliceType(CharacterSlice.Type type)
    {
        if (type == CharacterSlice.Type.Legs)
        {
            return legs;
        }
        if (type == CharacterSlice.Type.Body)
        {
            return body;
        }
        return head;
    }

    /// <summary>
    /// How many of the three slices the player has.
    /// </summary>
    public int numSlicesUnlocked
    {
        get
        {
            int count = 0;
            for (int type = 0; type < CharacterSlice.NumSliceTypes; type++)
            {
                if (GetPropertiesForSliceType((CharacterSlice.Type)type).isUnlocked)
                {
                    count++;
                }
            }
            return count;
        }
    }

    // The character's shown name, its own name when no translation has it.
    [NonSerialized]
    TranslationReference m_translatedNameKey;

    public TranslationReference translatedNameKey
    {
        get
        {
            if (m_translatedNameKey == null)
            {
                m_translatedNameKey = new TranslationReference(name, true);
            }
            return m_translatedNameKey;
        }
    }

    // Hidden from the list until a slice is unlocked; the slices had or missing as bit masks
    // (bit j: slice type j); the purchase description, the selected badge (-1 none) and the
    // product of each locked combination with its price.
    public bool dontShowIfFullyLocked;

    public int unlockedCombinationIndex
    {
        get
        {
            int combination = 0;
            for (int type = 0; type < CharacterSlice.NumSliceTypes; type++)
            {
                if (GetPropertiesForSliceType((CharacterSlice.Type)type).isUnlocked)
                {
                    combination |= 1 << type;
                }
            }
            return combination;
        }
    }

    public int lockedCombinationIndex
    {
        get { return ((1 << CharacterSlice.NumSliceTypes) - 1) & ~unlockedCombinationIndex; }
    }

    [NonSerialized]
    TranslationReference m_translatedPurchaseDescriptionKey;

    // The key is the name with "_PurchaseDescription"; no such key in the table means no description.
    public TranslationReference translatedPurchaseDescriptionKey
    {
        get
        {
            if (m_translatedPurchaseDescriptionKey == null)
            {
                m_translatedPurchaseDescriptionKey = new TranslationReference(name + "_PurchaseDescription");
            }
            return m_translatedPurchaseDescriptionKey;
        }
    }

    public InventoryItem selectedBadgeItem
    {
        get { return Inventory.Instance.GetItem(baseProductName + ".Badge", -1); }
    }

    /// <summary>
    /// The store's product for the locked combination, or null if it has none.
    /// </summary>
    public Valdedor.Purchasing.Product GetPurchaseProductForLockedCombination(int lockedCombination)
    {
        string productName = lockedCombinationProductNames.GetElementOrDefault(lockedCombination);
        return productName.IsNotNullOrEmpty() ? Inventory.GetProduct(productName) : null;
    }

    public string GetLocalizedPriceForLockedCombination(int lockedCombination)
    {
        Valdedor.Purchasing.Product product = GetPurchaseProductForLockedCombination(lockedCombination);
        return product != null ? product.metadata.localizedPriceString : null;
    }

    /// <summary>
    /// The limited-time offer covers every combination that has a product.
    /// </summary>
    public bool IsLimitedOfferRunningForLockedCombination(int lockedCombination)
    {
        return Inventory.Instance.IsLimitedOfferRunning && GetPurchaseProductForLockedCombination(lockedCombination) != null;
    }
}
