using System;
using UnityEngine;

// An achievement has an internal id, id on external platform (Game Center, Google Play, etc),
// and some logic for determining if the achievement is unlocked.
[Serializable]
public class Achievement
{
    // Internal id
    public string id;
    // Optional Android id if you are using a different one in Google Play
    public string androidId;
    /// <summary>
    /// Serialized alongside the ids but never read by this class.
    /// </summary>
    public string androidUpdateToken;
    // How much this achievements is worth when comparing scores between players
    public int pointValue;
    // Don't show the achievement publicly until it is unlocked
    public bool isSecret = false;

    // Achievement requirements for unlock
    public InventoryRequirement[] requirements;

    // Achievement IsUnlocked method
    public IsUnlocked isUnlockedMethod;

    // True if the achievement has been unlocked during this session.
    [NonSerialized]
    public bool hasUnlockedThisSession = false;

    // Value to set on InventoryItem when Achievement unlocked.
    public InventoryItem unlockedSaveValue;

    // Value saved on InventoryItem using unlockedSaveValue to remember the game we unlocked this achievement on.
    [NonSerialized]
    public int unlockedOnGame = -1;

    // Return true if this achievement has been unlocked during this game session.
    public bool HasUnlockedThisGame
    {
        // Games is converted to int and reduced by one, so a game counter of 5 matches
        // unlockedOnGame 4; the default -1 matches only when Games is 0.
        get { return unlockedOnGame == (int)Inventory.Instance.Games - 1; }
    }

    // Achievement unlock requirement: an input InventoryItem and the minimum value it must reach
    [Serializable]
    public class InventoryRequirement
    {
        // Input inventory item cached from inventoryItemName string
        private InventoryItem _inventoryItem;
        /// <summary>
        /// A null or empty name leaves inventoryItem null.
        /// </summary>
        public string inventoryItemName;
        public int minimumValue;

        public InventoryItem inventoryItem
        {
            get
            {
                // Looks up the item only once a name is set, and retries on every get while the
                // lookup keeps returning null.
                if (_inventoryItem == null && Utils.IsNotNullOrEmpty(inventoryItemName))
                {
                    // The item is cached after the first successful lookup, so renaming
                    // inventoryItemName later has no effect.
                    _inventoryItem = Inventory.Instance.GetItem(inventoryItemName, 0);
                }
                return _inventoryItem;
            }
        }

    }

    // A method for dynamic calculation of achievement unlocked in script which returns unlocked status with ref flag
    public delegate void IsUnlocked(ref bool unlocked);
}
