using UnityEngine;
using System;
using Valdedor.Purchasing;
using UnityEngine.UI;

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
