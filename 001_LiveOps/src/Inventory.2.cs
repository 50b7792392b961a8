using System.Collections.Generic;

/// <summary>
/// The player's saved values. Each name has one shared item, so every reader sees the same cached
/// value. Raising currentGenerationId makes every item read its value from storage again.
/// </summary>
public class Inventory
{
    // Items start at generation 0, so a non-zero id makes their first read load from storage.
    public static int currentGenerationId = 1;

    private static Inventory s_instance;

    public static Inventory Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Inventory();
            }
            return s_instance;
        }
    }

    private Dictionary<string, InventoryItem> items = new Dictionary<string, InventoryItem>();
    private Dictionary<string, SavedString> strings = new Dictionary<string, SavedString>();

    public InventoryItem GetItem(string name, int defaultValue = 0)
    {
        InventoryItem item;
        if (!items.TryGetValue(name, out item))
        {
            item = new InventoryItem { name = name, defaultValue = defaultValue };
            items.Add(name, item);
        }
        return item;
    }

    public SavedString GetString(string name)
    {
        SavedString item;
        if (!strings.TryGetValue(name, out item))
        {
            item = new SavedString { name = name, defaultValue = "" };
            strings.Add(name, item);
        }
        return item;
    }

    public InventoryItem Coins { get { return GetItem("Coins"); } }
    public InventoryItem Games { get { return GetItem("Games"); } }
    public InventoryItem SelectedWorldType { get { return GetItem("SelectedWorldType"); } }
    public InventoryItem BeFemale { get { return GetItem("BeFemale"); } }

    // The activity's plays left today, and the wait for the main menu's free gift.
    public InventoryItem Yodo1ActivityPlayCounts { get { return GetItem("Yodo1ActivityPlayCounts"); } }
    public SavedDate NextFreeGiftTime = new SavedDate { name = "NextFreeGiftTime" };

    // The first free gift needs no wait.
    public static bool CanOpenNextFreeGift { get { return !Instance.NextFreeGiftTime.HasBeenSet || Instance.NextFreeGiftTime.HasBeenPassed; } }

    public InventoryItem CharacterUnlockCount { get { return GetItem("CharacterUnlockCount"); } }
    public InventoryItem RandomValueForNextCharacterUnlock { get { return GetItem("RandomValueForNextCharacterUnlock"); } }
    public InventoryItem LastGotRepeatAtUnlockCount { get { return GetItem("LastGotRepeatAtUnlockCount"); } }

    /// <summary>
    /// The saved character index of the selected legs, body or head (0, 1, 2).
    /// </summary>
    public static InventoryItem GetSelectionValueForSliceType(int sliceType)
    {
        return Instance.GetItem("SelectedSlice" + sliceType);
    }

    // World select and holiday gifts (issue 11): the farthest walk, the checkpoints of the current
    // world; per holiday the opened gifts (bit i: gift i), the time of the next gift and whether all
    // gifts were bought.
    public InventoryItem TotalDistanceReached { get { return GetItem("TotalDistanceReached"); } }
    public InventoryItem CheckpointsInCurrentWorld { get { return GetItem("CheckpointsInCurrentWorld"); } }
    public InventoryItem HolidayGiftsOpened { get { return GetItem("HolidayGiftsOpened"); } }
    public InventoryItem Yodo1HolidayGiftsOpened { get { return GetItem("Yodo1HolidayGiftsOpened"); } }
    public InventoryItem Yodo1JanpanHolidayGiftsOpened { get { return GetItem("Yodo1JanpanHolidayGiftsOpened"); } }
    public InventoryItem HolidayUnlocked { get { return GetItem("HolidayUnlocked"); } }
    public InventoryItem Yodo1HolidayUnlocked { get { return GetItem("Yodo1HolidayUnlocked"); } }
    public InventoryItem Yodo1JanpanHolidayUnlocked { get { return GetItem("Yodo1JanpanHolidayUnlocked"); } }
    public SavedDate TimeOfNextHolidayGift = new SavedDate { name = "TimeOfNextHolidayGift" };
    public SavedDate Yodo1TimeOfNextHolidayGift = new SavedDate { name = "Yodo1TimeOfNextHolidayGift" };
    public SavedDate Yodo1JanpanTimeOfNextHolidayGift = new SavedDate { name = "Yodo1JanpanTimeOfNextHolidayGift" };

    /// <summary>
    /// The store's product with this id, or null if the store does not list it.
    /// </summary>
    public static Valdedor.Purchasing.Product GetProduct(string productId)
    {
        return Valdedor.Purchasing.Store.GetProduct(productId);
    }

    /// <summary>
    /// Asks the store to buy the product. Paid, the shop grants what the product gives and
    /// onSuccess runs; unpaid, or with no product, nothing is granted.
    /// </summary>
    public void PurchaseProduct(Valdedor.Purchasing.Product product, System.Action onSuccess)
    {
        if (product == null || !Valdedor.Purchasing.Store.Purchase(product))
        {
            UnityEngine.Debug.Log("Purchase not paid: " + (product != null ? product.id : "no product"));
            return;
        }
        Yodo1ShopPropertyLiveOPS.Instance.HandleShopPurchase(product.id, product);
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    // Prize machine (issue 10): launches bought, and times the machine was offered since the last one.
    public InventoryItem WinAPrizePurchaseCount { get { return GetItem("WinAPrizePurchaseCount"); } }
    public InventoryItem WinAPrizeSeenCountSinceAvaiable { get { return GetItem("WinAPrizeSeenCountSinceAvaiable"); } }

    // Character select turntable (issue 9): the badges owned, the end of a limited-time offer, and
    // whether the buy button takes a purchase (the store answers each at once, so none is pending).
    public InventoryItem BadgeCount { get { return GetItem("BadgeCount"); } }
    public SavedDate LimitedOfferEndTime = new SavedDate { name = "LimitedOfferEndTime" };
    public bool IsLimitedOfferRunning { get { return LimitedOfferEndTime.HasBeenSet && !LimitedOfferEndTime.HasBeenPassed; } }
    public bool canInteractWithPurchaseUI { get { return true; } }
}
