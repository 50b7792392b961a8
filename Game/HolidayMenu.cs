/*
 * Runs a holiday gift menu for whichever holiday the static holidayType selects. Each gift button
 * stands for one bit in a saved Inventory mask. Opening a gift grants coins or a launcher spin,
 * sets that bit, hides the button and moves the next-gift time to the coming midnight. A coroutine
 * counts down to that time and then blinks the display while a gift is ready. Buying the holiday's
 * price point sets an unlocked flag that keeps IsReady true, so every remaining gift can be opened
 * without waiting. IsActionable uses the date, the opened gifts and the games played to decide
 * whether the menu should be offered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HolidayMenu : MonoBehaviour
{
	/// <summary>
	/// Chooses which saved mask, timer and unlocked flag every method reads. CHRISTMAS and
	/// CHINESENEWYEAR have their own branches, and any other value, including NONE, takes the else
	/// branches that use the Yodo1Janpan items. The one exception is isGetAllGift, which returns
	/// false for NONE.
	/// </summary>
	public enum HolidayType
	{
		NONE,
		CHRISTMAS,
		CHINESENEWYEAR,
		JANPANHOLIDAY,
	}
	public static HolidayType holidayType = HolidayType.NONE;
	/// <summary>
	/// AllGifts holds one of these per button index. COIN opens the free-gift truck with an
	/// overridden coin amount, and LAUNCHER starts the launcher machine without a spin.
	/// </summary>
	public enum GiftType
	{
		COIN,
		LAUNCHER,
	}

	public Vector3 desiredCameraPosition = new Vector3(0f, 0f, 0f);
	public Vector3 desiredPortraitCameraPosition = new Vector3(0f, 0f, 0f);
	public Vector3 desiredCameraLookat = new Vector3(0f, 0f, 0f);
	public Vector3 desiredPortraitCameraLookat = new Vector3(0f, 0f, 0f);

	[SerializeField]
	private FontRenderer TimeTillGiftDisplay;

	[SerializeField]
	private FontRenderer TimeTillEventEnd;

	/// <summary>
	/// Parallel to AllGiftButtons. Its Count sets the mask width in MaxItemValue and the gift total
	/// in GetActiveIAP.
	/// </summary>
	[SerializeField]
	private List<GiftType> AllGifts = null;
	[SerializeField]
	private List<MeshButton> AllGiftButtons = null;
	/// <summary>
	/// Entries serve two purposes: UpdateIAPItem uses the full string as an Inventory item name,
	/// and GetActiveIAP strips the "steppypants." prefix to get the store product id.
	/// </summary>
	[SerializeField]
	private List<string> IAPPricePoints = null;
	[SerializeField]
	private GameObject PurchaseButton = null;
	[SerializeField]
	private FontRenderer IAPPrice = null;
	/// <summary>
	/// IsActionable offers the upsell only on games counts divisible by this value. With 3, a count
	/// of 9 gives true and 10 gives false. A value of 0 makes the modulo throw.
	/// </summary>
	[SerializeField]
	private int HolidayUpsellFrequency;

	/// <summary>
	/// On a holiday's first visit the next-gift time is unset (0 ticks), so it is stored as now and
	/// the first gift is ready almost at once. The Chinese and Japanese branches return early
	/// outside their holiday, which also skips DebugStart.
	/// </summary>
	void Start()
	{
		Inventory inventory = Inventory.Instance;

		if (holidayType == HolidayType.CHRISTMAS)
		{
			if (!inventory.TimeOfNextHolidayGift.HasBeenSet)
			{
				inventory.TimeOfNextHolidayGift.SetToNow();
			}
			SetGiftsOpened (inventory.HolidayGiftsOpened.Value);
		}
		else if (holidayType == HolidayType.CHINESENEWYEAR)
		{
			if (!inventory.Yodo1TimeOfNextHolidayGift.HasBeenSet)
			{
				inventory.Yodo1TimeOfNextHolidayGift.SetToNow();
			}
			if (Game.Instance.yodo1Control.isHolidayActive () == false) {
				return;
			}
			if (Game.Instance.yodo1Control.isAfterHoliday ()) {
				return;
			}

			updateAllGiftButtons ();

		}else{
			if (!inventory.Yodo1JanpanTimeOfNextHolidayGift.HasBeenSet)
			{
				inventory.Yodo1JanpanTimeOfNextHolidayGift.SetToNow();
			}
			if (Game.Instance.yodo1Control.isHolidayActive () == false) {
				return;
			}
			if (Game.Instance.yodo1Control.isAfterHoliday ()) {
				return;
			}

			updateAllGiftButtons ();
		}

		DebugStart();
	}
	
	/// <summary>
	/// Hides the buttons whose bits are set, then flashes and enables the first still-active
	/// button, but only when IsReady holds. For example, mask 0b011 hides buttons 0 and 1 and
	/// flashes button 2. Other buttons stop flashing, but their interactable state is left as it
	/// was.
	/// </summary>
	private void updateAllGiftButtons()
	{
		Inventory inventory = Inventory.Instance;
		if (holidayType == HolidayType.CHRISTMAS)
		{
			SetGiftsOpened (inventory.HolidayGiftsOpened.Value);
		}
		else if (holidayType == HolidayType.CHINESENEWYEAR) 
		{
			SetGiftsOpened (inventory.Yodo1HolidayGiftsOpened.Value);
		}
		else
		{
			SetGiftsOpened (inventory.Yodo1JanpanHolidayGiftsOpened.Value);
		}
		// Limits the flash to one button, so the player is pointed at the next gift in order.
		bool flashed = false;
		for (int i = 0; i < AllGiftButtons.Count; ++i)
		{
			if (AllGiftButtons[i].gameObject.activeSelf && !flashed && IsReady())
			{
				flashed = true;
				AllGiftButtons[i].flashInvertColours = true;
				AllGiftButtons[i].interactable = true;
			}
			else
			{
				AllGiftButtons[i].flashInvertColours = false;
			}
		}
	}

	/// <summary>
	/// UpdateIAPItem runs first so that an earlier purchase is applied before the buttons ask
	/// IsReady. The gift timer started here is stopped in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		UpdateIAPItem();
		updateAllGiftButtons ();

		GiftTimerCo = StartCoroutine(ProcessGiftTimer());

		// Set CountDown Days
		if (!IsActive())
		{
			TimeTillEventEnd.enabled = false;
		}
		else if (holidayType == HolidayType.CHRISTMAS)
		{
			// The Christmas event ends at the next New Year. At noon on Dec 20 that is 11.5 days
			// away, which truncates to 11.
			DateTime endTime = new DateTime(UnbiasedTime.Now.Year + 1, 1, 1);
			TimeSpan timeUntilEnd = endTime - UnbiasedTime.Now;
			TimeTillEventEnd.numberToInsert = (int)timeUntilEnd.TotalDays;
		}
		else
		{
			string holidayTimeEnd = string.Empty;

			if (holidayType == HolidayType.CHINESENEWYEAR) 
			{
				// Entry 2 of the holiday data holds the end date as text, parsed with
				// Convert.ToDateTime. If the text is empty, the countdown keeps its previous
				// number.
				holidayTimeEnd = Game.Instance.yodo1Control.chineseNewYearData [2];
			} 
			else if(holidayType == HolidayType.JANPANHOLIDAY)
			{
				holidayTimeEnd = Game.Instance.yodo1Control.janpanHolidayData [2];
			}
			if (Game.Instance.yodo1Control != null && Utils.IsNotNullOrEmpty(holidayTimeEnd))
			{
				DateTime endTime = Convert.ToDateTime(holidayTimeEnd);
				TimeSpan timeUntilEnd = endTime - UnbiasedTime.Now;
				TimeTillEventEnd.numberToInsert = (int)timeUntilEnd.TotalDays;
			}
		}

	}

	private void OnDisable()
	{
		// Clearing the handle lets OnEnable store a fresh coroutine next time.
		if (GiftTimerCo != null)
		{
			StopCoroutine(GiftTimerCo);
			GiftTimerCo = null;
		}
	}

	/// <summary>
	/// Returns false once every gift is opened, and true if the holiday is unlocked. Otherwise it
	/// returns true only on an upsell game, either during the holiday or just after it with at
	/// least one gift opened. For Christmas that window is Jan 1 to Jan 20; for the others it is
	/// January or February. For the Japanese branch, IsActive is always true.
	/// </summary>
	public bool IsActionable()
	{
		Inventory inventory = Inventory.Instance;
		if (holidayType == HolidayType.CHRISTMAS)
		{
			if (inventory.HolidayGiftsOpened.Value == MaxItemValue())
			{
				return false;
			}

			if (IsUnlocked())
			{
				return true;
			}
			else if (IsActive() || (inventory.HolidayGiftsOpened.Value > 0 && UnbiasedTime.Now.Month == 1 && UnbiasedTime.Now.Day <= 20))
			{
				return inventory.Games.Value % HolidayUpsellFrequency == 0;
			}
		}
		else if (holidayType == HolidayType.CHINESENEWYEAR)
		{
			if (Game.Instance.yodo1Control.isHolidayActive () == false) {
				return false;
			}
			if (Game.Instance.yodo1Control.isAfterHoliday ()) {
				return false;
			}
			if (inventory.Yodo1HolidayGiftsOpened.Value == MaxItemValue())
			{
				return false;
			}

			if (IsUnlocked())
			{
				return true;
			}
			else if (IsActive() || (inventory.Yodo1HolidayGiftsOpened.Value > 0 && ( UnbiasedTime.Now.Month == 1 || UnbiasedTime.Now.Month == 2)))
			{
				return inventory.Games.Value % HolidayUpsellFrequency == 0;
			}
		}
		else
		{
			if (Game.Instance.yodo1Control.isHolidayActive () == false) {
				return false;
			}
			if (Game.Instance.yodo1Control.isAfterHoliday ()) {
				return false;
			}
			if (inventory.Yodo1JanpanHolidayGiftsOpened.Value == MaxItemValue())
			{
				return false;
			}

			if (IsUnlocked())
			{
				return true;
			}
			else if (IsActive () || (inventory.Yodo1JanpanHolidayGiftsOpened.Value > 0 && (UnbiasedTime.Now.Month == 1 || UnbiasedTime.Now.Month == 2)))
			{
				return inventory.Games.Value % HolidayUpsellFrequency == 0;
			}
		}
		return false;
	}

	/// <summary>
	/// True when unlocked, or once the saved next-gift time lies in the past. An unset time counts
	/// as not passed.
	/// </summary>
	public bool IsReady()
	{
		if (holidayType == HolidayType.CHRISTMAS)
		{
			return IsUnlocked() || Inventory.Instance.TimeOfNextHolidayGift.HasBeenPassed;
		}
		else if(holidayType == HolidayType.CHINESENEWYEAR)
		{
			return IsUnlocked() || Inventory.Instance.Yodo1TimeOfNextHolidayGift.HasBeenPassed;
		}else{
			return IsUnlocked() || Inventory.Instance.Yodo1JanpanTimeOfNextHolidayGift.HasBeenPassed;
		}
	}

	/// <summary>
	/// Only checks the calendar month. The Japanese branch always returns true, and its real window
	/// is checked through yodo1Control by the callers.
	/// </summary>
	public bool IsActive()
	{
		if (holidayType == HolidayType.CHRISTMAS)
		{
			return UnbiasedTime.Now.Month == 12;
		}
		else if(holidayType == HolidayType.CHINESENEWYEAR)
		{
			return UnbiasedTime.Now.Month == 1 || UnbiasedTime.Now.Month == 2;
		}else{
			return true;
		}
	}

	public bool IsUnlocked()
	{
		// While no instance is cached, this first checks for an owned price-point item through
		// UpdateIAPItem, which can set the unlocked flag read below.
		if (inst == null)
		{
			UpdateIAPItem();
		}
		if (holidayType == HolidayType.CHRISTMAS)
		{
			return Inventory.Instance.HolidayUnlocked.Bool;
		}
		else if(holidayType == HolidayType.CHINESENEWYEAR)
		{
			return Inventory.Instance.Yodo1HolidayUnlocked.Bool;
		}else{
			return Inventory.Instance.Yodo1JanpanHolidayUnlocked.Bool;
		}

	}

	/// <summary>
	/// Only the first active button may be opened while ready. With button 0 hidden and button 1
	/// active, GiveGift(2) returns here and GiveGift(1) goes on. If nothing is ready, the loop
	/// finishes and the branch's IsReady check returns.
	/// </summary>
	public void GiveGift(int index)
	{
		for (int i = 0; i < AllGiftButtons.Count; ++i)
		{
			if (AllGiftButtons[i].gameObject.activeSelf && IsReady())
			{
				if (i == index)
				{
					break;
				}
				else
				{
					return;
				}
			}
		}

		if (holidayType == HolidayType.CHRISTMAS) 
		{
			Inventory inventory = Inventory.Instance;
			if (inventory.HolidayGiftsOpened.Value == MaxItemValue())
			{
				return;
			}
			if (!IsReady())
			{
				return;
			}

			// Knocks the walker over with MenuSwap unless the player has both died and started
			// stepping.
			if (!Game.Instance.HasPlayerDied || !Game.Instance.HasPlayerStartedStepping)
			{
				BiPed.Instance.FallOver(BiPed.DeathType.MenuSwap, null);
			}

			// Christmas picks the gift type by the number of gifts already opened, which matches
			// index when gifts are opened in button order. The other holidays use index directly.
			switch (AllGifts[GetNumberGiftsOpened((int)inventory.HolidayGiftsOpened)])
			{
			case GiftType.COIN:
				Game.Instance.IsInGameplay = true;
				// Random.Range with ints excludes 15, so the grant is 5 to 14 times 10, that is 50
				// to 140 coins.
				Game.Instance.mainButtons.deliveryTruck.overrideCoinAmount = UnityEngine.Random.Range(5, 15) * 10;
				Game.Instance.mainButtons.OpenFreeGift(true);
				break;
			case GiftType.LAUNCHER:
				Game.Instance.launcherMachine.gameObject.SetActive(true);
				Game.Instance.IsInLauncherSelect = true;
				Game.Instance.launcherMachine.LaunchWithoutSpin();
				break;
			}

			var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayGet;
			var eventParamDict = new Dictionary<string, string>();
			eventParamDict.Add (holidayType.ToString(), "key" + (index + 1).ToString());
			Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);

			// Marks this gift opened. For example, index 2 on mask 3 gives 7.
			inventory.HolidayGiftsOpened.Value |= 1 << index;
			AllGiftButtons[index].gameObject.SetActive(false);

			// The next gift unlocks at local midnight. At 22:30 TimeUntil becomes 1.5 hours, which
			// is stored as now plus 1.5 hours.
			DateTime now = UnbiasedTime.Now;
			DateTime today = new DateTime(now.Year, now.Month, now.Day);
			inventory.TimeOfNextHolidayGift.TimeUntil = today.AddDays(1) - now;
		}
		else if (holidayType == HolidayType.CHINESENEWYEAR) 
		{
			Inventory inventory = Inventory.Instance;
			if (inventory.Yodo1HolidayGiftsOpened.Value == MaxItemValue())
			{
				return;
			}
			if (!IsReady())
			{
				return;
			}

			if (!Game.Instance.HasPlayerDied || !Game.Instance.HasPlayerStartedStepping)
			{
				BiPed.Instance.FallOver(BiPed.DeathType.MenuSwap, null);
			}

			switch (AllGifts[index])
			{
			case GiftType.COIN:
				Game.Instance.IsInGameplay = true;
				Game.Instance.mainButtons.deliveryTruck.overrideCoinAmount = UnityEngine.Random.Range(5, 15) * 10;
				Game.Instance.mainButtons.OpenFreeGift(true);
				break;
			case GiftType.LAUNCHER:
				// Launcher gifts at indices 0, 2 and 4 set CNYLaunchIndex to 0, 1 or 2. Other
				// indices leave it unchanged.
				if (index == 0 || index == 2 || index == 4) {
					Game.Instance.yodo1Control.CNYLaunchIndex = index / 2;
				}
				Game.Instance.launcherMachine.gameObject.SetActive(true);
				Game.Instance.IsInLauncherSelect = true;
				Game.Instance.launcherMachine.LaunchWithoutSpin();
				break;
			}

			var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayGet;
			var eventParamDict = new Dictionary<string, string>();
			eventParamDict.Add (holidayType.ToString(), "key" + (index + 1).ToString());
			Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);

			inventory.Yodo1HolidayGiftsOpened.Value |= 1 << index;
			AllGiftButtons[index].gameObject.SetActive(false);

			DateTime now = UnbiasedTime.Now;
			DateTime today = new DateTime(now.Year, now.Month, now.Day);
			inventory.Yodo1TimeOfNextHolidayGift.TimeUntil = today.AddDays(1) - now;
		}else{
			Inventory inventory = Inventory.Instance;
			if (inventory.Yodo1JanpanHolidayGiftsOpened.Value == MaxItemValue())
			{
				return;
			}
			if (!IsReady())
			{
				return;
			}

			if (!Game.Instance.HasPlayerDied || !Game.Instance.HasPlayerStartedStepping)
			{
				BiPed.Instance.FallOver(BiPed.DeathType.MenuSwap, null);
			}

			switch (AllGifts[index])
			{
			case GiftType.COIN:
				Game.Instance.IsInGameplay = true;
				Game.Instance.mainButtons.deliveryTruck.overrideCoinAmount = UnityEngine.Random.Range(5, 15) * 10;
				Game.Instance.mainButtons.OpenFreeGift(true);
				break;
			case GiftType.LAUNCHER:
				// Any even index sets CNYLaunchIndex to index / 2, for example 6 gives 3.
				if (index == 0 || index % 2 == 0) {
					Game.Instance.yodo1Control.CNYLaunchIndex = index / 2;
				}
				Game.Instance.launcherMachine.gameObject.SetActive(true);
				Game.Instance.IsInLauncherSelect = true;
				Game.Instance.launcherMachine.LaunchWithoutSpin();
				break;
			}

			var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayGet;
			var eventParamDict = new Dictionary<string, string>();
			eventParamDict.Add (holidayType.ToString(), "key" + (index + 1).ToString());
			Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);

			inventory.Yodo1JanpanHolidayGiftsOpened.Value |= 1 << index;
			AllGiftButtons[index].gameObject.SetActive(false);

			DateTime now = UnbiasedTime.Now;
			DateTime today = new DateTime(now.Year, now.Month, now.Day);
			inventory.Yodo1JanpanTimeOfNextHolidayGift.TimeUntil = today.AddDays(1) - now;
		}
		// The price point depends on how many gifts are left, so the price text is refreshed after
		// each gift.
		UpdateIAPText();
	}

	public void BuyAllItems()
	{
		// OnIAPSuccess runs only when the store reports the purchase as paid.
		var yidong = GetActiveIAP();
		Inventory.Instance.PurchaseProduct(yidong, OnIAPSuccess);
	}

	/// <summary>
	/// Christmas walks down the price points, halving the threshold while the gifts left are at or
	/// below it. With 8 gifts and 6 opened, 2 are left: 2 ≤ 4 gives index 1, 2 ≤ 2 gives index 2,
	/// then 2 ≤ 1 stops, and the result is clamped to the list. Chinese New Year uses index 0 while
	/// more than 3 gifts are left, Japan while more than 6 are left; otherwise index 1, so both
	/// need at least two entries.
	/// </summary>
	private Valdedor.Purchasing.Product GetActiveIAP()
	{
		int index = 0;
		int totalValue = AllGifts.Count;
		if (holidayType == HolidayType.CHRISTMAS)
		{
			int numLeft = totalValue - GetNumberGiftsOpened((int)Inventory.Instance.HolidayGiftsOpened);
			totalValue /= 2;
			while (numLeft <= totalValue && numLeft > 0 && index < IAPPricePoints.Count)
			{
				++index;
				totalValue /= 2;
			}
			index = Mathf.Clamp(index, 0, IAPPricePoints.Count - 1);
		}else if (holidayType == HolidayType.CHINESENEWYEAR) {
			int numLeft = totalValue - GetNumberGiftsOpened((int)Inventory.Instance.Yodo1HolidayGiftsOpened);
			if (numLeft > 3) {
				index = 0;
			} else {
				index = 1;
			}
		} else {
			int numLeft = totalValue - GetNumberGiftsOpened((int)Inventory.Instance.Yodo1JanpanHolidayGiftsOpened);
			if (numLeft > 6) {
				index = 0;
			} else {
				index = 1;
			}
		}
		// Assumes every entry begins with the prefix; a shorter string makes Substring throw.
		return Inventory.GetProduct(IAPPricePoints[index].Substring("steppypants.".Length));
	}

	/// <summary>
	/// For the Chinese and Japanese holidays, the purchase is logged as "large" when more than 3
	/// gifts were left and "cheap" otherwise. The buttons are then refreshed so the next gift
	/// flashes. Hiding the purchase button also moves the back button down.
	/// </summary>
	private void OnIAPSuccess()
	{
		Debug.Log("Successful Holiday IAP");
		if (holidayType == HolidayType.CHRISTMAS){
			Inventory.Instance.HolidayUnlocked.Bool = true;
		} else if(holidayType == HolidayType.CHINESENEWYEAR){
			string purchaseSize = "cheap";
			if (AllGifts.Count - GetNumberGiftsOpened ((int)Inventory.Instance.Yodo1HolidayGiftsOpened) > 3) {
				purchaseSize = "large";
			}
			var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayBuy;
			var eventParamDict = new Dictionary<string,string>();
			eventParamDict.Add (purchaseSize, "1");
			Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);
			Inventory.Instance.Yodo1HolidayUnlocked.Bool = true;
			updateAllGiftButtons ();
		}else{
			string purchaseSize = "cheap";
			if (AllGifts.Count - GetNumberGiftsOpened ((int)Inventory.Instance.Yodo1JanpanHolidayGiftsOpened) > 3) {
				purchaseSize = "large";
			}
			var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayBuy;
			var eventParamDict = new Dictionary<string,string>();
			eventParamDict.Add (purchaseSize, "1");
			Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);
			Inventory.Instance.Yodo1JanpanHolidayUnlocked.Bool = true;
			updateAllGiftButtons ();
		}
		PurchaseButton.SetActive(false);

		if (Game.Instance.yodo1Control.HolidayBackButton != null) {
			Game.Instance.yodo1Control.HolidayBackButton.transform.localPosition = new Vector3 (0, -15.6f, 0);
		}
	}

	/// <summary>
	/// Applies a purchase found already owned, with the same effects as OnIAPSuccess but without
	/// analytics or a button refresh.
	/// </summary>
	private void UpdateIAPSuccess()
	{
		Debug.Log("Successful Holiday IAP");
		if (holidayType == HolidayType.CHRISTMAS){
			Inventory.Instance.HolidayUnlocked.Bool = true;
		} else if(holidayType == HolidayType.CHINESENEWYEAR){
			Inventory.Instance.Yodo1HolidayUnlocked.Bool = true;
		}else{
			Inventory.Instance.Yodo1JanpanHolidayUnlocked.Bool = true;
		}
		PurchaseButton.SetActive(false);

		if (Game.Instance.yodo1Control.HolidayBackButton != null) {
			Game.Instance.yodo1Control.HolidayBackButton.transform.localPosition = new Vector3 (0, -15.6f, 0);
		}
	}
	
	private Coroutine GiftTimerCo;
	/// <summary>
	/// Has two phases. While not ready, it shows the time left as HH:MM:SS each second; only the
	/// Hours component is shown, so whole days drop out. While ready, it blinks by swapping fill
	/// and outline colours each second. When readiness ends after a gift, it starts a new run and
	/// stores the handle so OnDisable stops the latest one. An unlocked holiday stays ready, so it
	/// blinks until disabled.
	/// </summary>
	private IEnumerator ProcessGiftTimer()
	{
		Inventory inv = Inventory.Instance;

		while (!IsReady())
		{
			TimeSpan time = TimeSpan.Zero;
			if (holidayType == HolidayType.CHRISTMAS)
			{
				time = inv.TimeOfNextHolidayGift.TimeUntil;
			}
			else if (holidayType == HolidayType.CHINESENEWYEAR)
			{
				time = inv.Yodo1TimeOfNextHolidayGift.TimeUntil;
			} 
			else 
			{
				time = inv.Yodo1JanpanTimeOfNextHolidayGift.TimeUntil;
			}
			TimeTillGiftDisplay.stringToInsert = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
			yield return new WaitForSeconds(1f);
		}
		TimeTillGiftDisplay.stringToInsert = "00:00:00";
		
		while(IsReady())
		{
			Utils.Swap(ref TimeTillGiftDisplay.color, ref TimeTillGiftDisplay.outlineColor);
			yield return new WaitForSeconds(1f);
		}
		GiftTimerCo = StartCoroutine(ProcessGiftTimer());
	}

	/// <summary>
	/// Sets one bit per gift. For example, 4 gifts give 0b1111 = 15, the mask when all are opened.
	/// </summary>
	private int MaxItemValue()
	{
		int maxGifts = 0;
		for (int i = 0; i < AllGifts.Count; ++i)
		{
			maxGifts += 1 << i;
		}
		return maxGifts;
	}

	public bool isGetAllGift() // judge if the gift is all submitted in this festival
	{
		Inventory inventory = Inventory.Instance;
		if (holidayType == HolidayType.CHRISTMAS)
		{
			if (inventory.HolidayGiftsOpened.Value == MaxItemValue ()) {
				return true;
			}
		}
		else if (holidayType == HolidayType.CHINESENEWYEAR) {
			if (inventory.Yodo1HolidayGiftsOpened.Value == MaxItemValue ()) {
				return true;
			}
		} else if (holidayType == HolidayType.JANPANHOLIDAY) {
			if (inventory.Yodo1JanpanHolidayGiftsOpened.Value == MaxItemValue ()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts the set bits; 0b1011 gives 3. A negative mask fails the loop test and counts 0.
	/// </summary>
	private int GetNumberGiftsOpened(int openedMask)
	{
		int numGifts = 0;
		for (; openedMask > 0; openedMask >>= 1)
		{
			if ((openedMask & 1) > 0)
			{
				++numGifts;
			}
		}
		return numGifts;
	}

	/// <summary>
	/// Only hides buttons and never shows them again. A set bit beyond the last button throws an
	/// index error.
	/// </summary>
	private void SetGiftsOpened(int openedMask)
	{
		int index = 0;
		for (; openedMask > 0; openedMask >>= 1)
		{
			if ((openedMask & 1) > 0)
			{
				AllGiftButtons[index].gameObject.SetActive(false);
			}
			++index;
		}
	}

	/// <summary>
	/// Stops at the first price point that is owned, or as soon as the holiday flag is set, and
	/// applies it. The Japanese flag is null-checked before it is read.
	/// </summary>
	private void UpdateIAPItem()
	{
		for (int i = 0; i < IAPPricePoints.Count; ++i)
		{
			var item = Inventory.Instance.GetItem(IAPPricePoints[i]);
			bool unlock = false;
			if (holidayType == HolidayType.CHRISTMAS)
			{
				unlock = item.Bool || Inventory.Instance.HolidayUnlocked.Bool;
			} 
			else if(holidayType == HolidayType.CHINESENEWYEAR)
			{
				unlock = item.Bool || Inventory.Instance.Yodo1HolidayUnlocked.Bool;
			} 
			else 
			{
				bool Yodo1JanpanUnlock = false;
				if (Inventory.Instance.Yodo1JanpanHolidayUnlocked != null) {
					Yodo1JanpanUnlock = Inventory.Instance.Yodo1JanpanHolidayUnlocked.Bool;
				}

				unlock = item.Bool || Yodo1JanpanUnlock;
			}
			if (unlock)
			{
				UpdateIAPSuccess();
				break;
			}
		}
		UpdateIAPText();
	}

	/// <summary>
	/// If the product is missing or has no metadata, the old price stays shown. The purchase button
	/// is hidden once the last gift button is hidden.
	/// </summary>
	private void UpdateIAPText()
	{
		var yidong = GetActiveIAP();
		if (yidong != null) {
			if (yidong.metadata == null) {
				Debug.LogWarning ("Missing metadata on holiday product");
			} else {
				IAPPrice.stringToInsert = yidong.metadata.localizedPriceString;
			}
		}
		
		if (!AllGiftButtons[AllGiftButtons.Count - 1].gameObject.activeSelf)
		{
			PurchaseButton.SetActive(false);
		}
	}

	private static HolidayMenu inst;
	/// <summary>
	/// Finds the scene's menu lazily when nothing is cached. DebugStart or the setter can replace
	/// it.
	/// </summary>
	public static HolidayMenu Instance
	{
		get
		{
			if (inst == null)
			{
				inst = FindObjectOfType<HolidayMenu>();
			}
			return inst;
		}
		set
		{
			inst = value;
		}
	}

	private void DebugStart()
	{
		inst = this;
	}
	
	/// <summary>
	/// Shows every button regardless of the saved mask; the next updateAllGiftButtons call hides
	/// the opened ones again.
	/// </summary>
	public void ForceUpdateButtons()
	{
		if (AllGiftButtons == null)
			return;

		for (int i = 0; i < AllGiftButtons.Count; ++i)
		{
			AllGiftButtons[i].gameObject.SetActive(true);
		}
	}

	public void IsInGameplay()
	{
		// Returns the game to the menu state it was in before.
		Game.Instance.SetIsInState (Game.Instance.previousMenuState, true);
	}

	/// <summary>
	/// Marks the holiday menu as open, logs the entrance with the holiday's name, and hides the
	/// entrance button.
	/// </summary>
	public void gotoHoliday()
	{
		Game gameInstance = Game.Instance;

		gameInstance.yodo1Control.notNormalAnalytic = true;

		gameInstance.IsInHolidayMenu = true;

		var customEvent = Yodo1CurrentAnalytics.Yodo1Analytics_HolidayEntrance;
		var eventParamDict = new Dictionary<string,string>();
		eventParamDict.Add (holidayType.ToString(), "GameStart");
		Yodo1CurrentAnalytics.customEvent (customEvent, eventParamDict);

		gameInstance.yodo1Control.isShowHolidayEntranceButon (false);
	}
}
