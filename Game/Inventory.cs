using UnityEngine;
using System;
using Valdedor.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A PlayerPrefs int held in a cache. When Inventory.currentGenerationId changes, the next read
/// reloads the value from storage.
/// </summary>
public class InventoryItem
{
	public bool isProceduralValue;
	public string name;
	public int defaultValue;
	
	private int loadedGenerationId;
	private bool hasChangedSinceLoaded;
	private int tempValue;
	
	public void Save()
	{
		// Items without a name and procedural items are kept only in memory and are never written.
		if (hasChangedSinceLoaded && Utils.IsNotNullOrEmpty(name) && !isProceduralValue)
		{
			loadedGenerationId = Inventory.currentGenerationId;
			PlayerPrefs.SetInt(name, tempValue);
			hasChangedSinceLoaded = false;
		}
	}

	public int SetMax(int max)
	{
		if (max > Value)
		{
			Value = max;
		}
		return Value;
	}
	
	public int Value
	{
		get
		{
			if (loadedGenerationId != Inventory.currentGenerationId && Utils.IsNotNullOrEmpty(name) && !isProceduralValue)
			{
				hasChangedSinceLoaded = false;
				loadedGenerationId = Inventory.currentGenerationId;
				tempValue = PlayerPrefs.GetInt(name, defaultValue);
			}
			return tempValue;
		}
		set
		{
			// The first write after a load is always saved, even when it matches the stored value.
			// Later writes are saved only when the value changes.
			if (!hasChangedSinceLoaded || value != Value)
			{
				tempValue = value;
				loadedGenerationId = Inventory.currentGenerationId;
				hasChangedSinceLoaded = true;
				Save();
			}
		}
	}

	/// <summary>
	/// Lets an item stand in for an int, as in (int)inventory.HolidayGiftsOpened.
	/// </summary>
	public static implicit operator int(InventoryItem item)
	{
		return item.Value;
	}

	public bool Bool
	{
		get
		{
			return Value != 0;
		}
		set
		{
			// Any non-zero value counts as true. Storage is touched only when the truth changes,
			// so a stored 5 stays 5 after Bool is set to true.
			if (Bool != value)
			{
				Value = value ? 1 : 0;
			}
		}
	}
}

public class SavedDate
{
	public string name;
	public DateTime defaultValue;
	
	private int loadedGenerationId;
	private bool hasChangedSinceLoaded;
	private DateTime tempValue;
	
	public void Save()
	{
		if (hasChangedSinceLoaded)
		{
			loadedGenerationId = Inventory.currentGenerationId;
			// Stored as the DateTime.ToBinary long written as a string.
			PlayerPrefs.SetString(name, tempValue.ToBinary().ToString());
			hasChangedSinceLoaded = false;
		}
	}
	
	public DateTime Value
	{
		get
		{
			if (loadedGenerationId != Inventory.currentGenerationId)
			{
				hasChangedSinceLoaded = false;
				loadedGenerationId = Inventory.currentGenerationId;
				long val = Convert.ToInt64(PlayerPrefs.GetString(name, "0"));
				// A stored "0" or a missing key yields defaultValue. A non-numeric string makes
				// Convert.ToInt64 throw.
				tempValue = val == 0 ? defaultValue : DateTime.FromBinary(val);
			}
			return tempValue;
		}
		set
		{
			if (!hasChangedSinceLoaded || Value != value)
			{
				tempValue = value;
				loadedGenerationId = Inventory.currentGenerationId;
				hasChangedSinceLoaded = true;
				Save();
			}
		}
	}

	public bool HasBeenSet
	{
		get
		{
			// Zero ticks means unset. A default with zero ticks therefore reads as unset until a
			// value is written.
			return Value.Ticks != 0;
		}
	}

	public void SetToNow()
	{
		Value = UnbiasedTime.Now;
	}

	public TimeSpan TimeUntil
	{
		get
		{
			return Value - UnbiasedTime.Now;
		}
		set
		{
			// Stores an absolute date, now plus the span, so the countdown keeps running while the
			// game is closed.
			Value = UnbiasedTime.Now + value;
		}
	}

	public TimeSpan TimeSince
	{
		get
		{
			return UnbiasedTime.Now - Value;
		}
		set
		{
			Value = UnbiasedTime.Now - value;
		}
	}

	public bool HasBeenPassed
	{
		get
		{
			bool rv = false;
			if (HasBeenSet)
			{
				// Stays false while the date is unset.
				rv = TimeUntil.TotalMilliseconds < 0;
			}
			return rv;
		}
	}
}

/// <summary>
/// A PlayerPrefs string held in the same generation-based cache as InventoryItem.
/// </summary>
public class SavedString
{
	public string name;
	public string defaultValue;
	
	private int loadedGenerationId;
	private bool hasChangedSinceLoaded;
	private string tempValue;
	
	public void Save()
	{
		if (hasChangedSinceLoaded)
		{
			loadedGenerationId = Inventory.currentGenerationId;
			PlayerPrefs.SetString(name, tempValue);
			hasChangedSinceLoaded = false;
		}
	}
	
	public string Value
	{
		get
		{
			if (loadedGenerationId != Inventory.currentGenerationId)
			{
				hasChangedSinceLoaded = false;
				loadedGenerationId = Inventory.currentGenerationId;
				tempValue = PlayerPrefs.GetString(name, defaultValue);
			}
			return tempValue;
		}
		set
		{
			if (!hasChangedSinceLoaded || Value != value)
			{
				tempValue = value;
				loadedGenerationId = Inventory.currentGenerationId;
				hasChangedSinceLoaded = true;
				Save();
			}
		}
	}
}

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

	// The farthest walk, the checkpoints of the current world; per holiday the opened gifts (bit i:
	// gift i), the time of the next gift and whether all gifts were bought.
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
		// The shop's packs are its "iap" products; the others are character parts.
		if (product.id.StartsWith("iap"))
		{
			Yodo1ShopPropertyLiveOPS.Instance.HandleShopPurchase(product.id, product);
		}
		else
		{
			Yodo1ShopPropertyLiveOPS.Instance.HandleCharacterPurchase(product.id);
		}
		if (onSuccess != null)
		{
			onSuccess();
		}
	}

	// Prize machine launches bought, and times the machine was offered since the last one.
	public InventoryItem WinAPrizePurchaseCount { get { return GetItem("WinAPrizePurchaseCount"); } }
	public InventoryItem WinAPrizeSeenCountSinceAvaiable { get { return GetItem("WinAPrizeSeenCountSinceAvaiable"); } }

	// The badges owned, the end of a limited-time offer, and whether the buy button takes a purchase
	// (the store answers each at once, so none is pending).
	public InventoryItem BadgeCount { get { return GetItem("BadgeCount"); } }
	public SavedDate LimitedOfferEndTime = new SavedDate { name = "LimitedOfferEndTime" };
	public bool IsLimitedOfferRunning { get { return LimitedOfferEndTime.HasBeenSet && !LimitedOfferEndTime.HasBeenPassed; } }
	public bool canInteractWithPurchaseUI { get { return true; } }
}
