/*
 * Holds one slice type's data for a character: male and female body property lists, the model
 * path, and unlock state kept in an inventory item. Subclasses supply the type name, base body
 * name and type index, and build the runtime slice. Path building and the unlock members read
 * characterProperties, so it must be set first. Unlock advances a shared unlock counter and stores
 * its value in the item, so a positive value records the order of unlocking, while -1 marks a
 * purchase.
 */
using System;


[Serializable]
public abstract class CharacterSliceProperties
{
    public bool HasFemaleVersion = true;
    public Character.NamedBodyProperties[] bodies, femaleBodies;
    [NonSerialized]
    public CharacterProperties characterProperties;
    [NonSerialized]
    public int unlockedIndex;

    protected CharacterSliceProperties() { }

    public abstract string TypeName { get; }
    public abstract string BaseBodyName { get; }
    public abstract int TypeIndex { get; }

    public Character.NamedBodyProperties[] GetBodiesList(bool female)
    {
        // The female list is used only when a female is asked for, the slice has a female version,
        // and that list is non-empty; otherwise the male list is returned.
        return female && HasFemaleVersion && this.femaleBodies.Length > 0
            ? femaleBodies : bodies;
    }

    public int characterIndex {
        get {
            return (characterProperties != null)
            ? characterProperties.characterIndex : -1;
        }
    }

    public string GetPathToModelFile(bool female)
    {
        // For example, base body "Body" with female requested gives
        // "Characters/<name>/BodyFemale".
        string path = "Characters/" + characterProperties.name + "/" + BaseBodyName;
        if (female && HasFemaleVersion)
            path += "Female";
        return path;
    }

    public Character.BodyProperties GetPropertiesForBody(string name, bool female)
    {
        // Longest-prefix match: with keys "Arm" and "ArmLeft", the name "ArmLeftUpper" picks
        // "ArmLeft". Entries with null properties are skipped, a tie keeps the earlier entry, and
        // null is returned when nothing matches.
        int mostSpecificLength = 0;
        Character.BodyProperties properties = null;
        foreach (var body in GetBodiesList(female))
        {
            string key = body.name;
            var possibleProperties = body.properties;
            if (possibleProperties == null)
                continue;
            if (key.Length > mostSpecificLength &&
                name.StartsWith(key, StringComparison.Ordinal))
            {
                properties = possibleProperties;
                mostSpecificLength = key.Length;
            }
        }
        return properties;
    }

    public void EnsureBodies(params string[] bodyNames)
    {
        foreach (var bodyName in bodyNames)
        {
            // Only the male list is checked and extended. Because the check runs against the
            // updated array, a name repeated in bodyNames is added once.
            if (this.GetBodiesList(false) == null || !Array.Exists(bodies, body => body.name == bodyName)) {
                var entry = new Character.NamedBodyProperties();
                entry.name = bodyName;
                bodies = Utils.Append(bodies, entry);
            }
        }
    }

    InventoryItem _unlockedItem;

    public InventoryItem unlockedValue { get {
        // Looked up on first access and cached after that.
        if (_unlockedItem == null)
            _unlockedItem = Inventory.Instance.GetItem(
                characterProperties.baseProductName + "." + TypeName, 0);
        return _unlockedItem;
    } }

    public bool isUnlocked { get { return
        characterProperties.unlockedByDefault
        || characterProperties.hasBeenPurchased
        || unlockedValue.Value != 0;
    } }

    public bool wasPurchased { get {
        return unlockedValue.Value == -1;
    } }

    public void Unlock()
    {
        Inventory inv = Inventory.Instance;
        inv.CharacterUnlockCount.SetMax(0);
        inv.CharacterUnlockCount.Value++;
        // A new random value is drawn for every unlock.
        inv.RandomValueForNextCharacterUnlock.Value = UnityEngine.Random.Range(0, Int32.MaxValue);
        
        // Checked before the item is written, so unlocking something already unlocked records the
        // counter value as a repeat.
        if (isUnlocked) {
            inv.LastGotRepeatAtUnlockCount.Value = (int)inv.CharacterUnlockCount;
        }
        // For example, the third unlock stores 3 in this slice's item.
        unlockedValue.Value = (int)inv.CharacterUnlockCount;
    }
    public abstract CharacterSlice ConstructSlice();
    public static CharacterSliceProperties GetPropertiesForCharacterAndType(
        int characterIndex, int type)
    {
        var characterProperties = CharacterProperties.GetCharacterProperties(
            characterIndex);
        if (characterProperties != null)
            return characterProperties.GetPropertiesForSliceType(
                (CharacterSlice.Type)type);
        return null;
    }
}
