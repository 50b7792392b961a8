using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The publisher's side of the game on the Game object: the settings of the timed activity (its end,
/// the plays of a day, the budgets of a run) and the Yodo1 ad service, whose events it hands to the
/// delegates that the ad provider sets.
/// </summary>
public class Yodo1Control : MonoBehaviour
{
    // The timed activity runs while this is on, until activityEndTime (local time).
    public bool isActiveActivity;
    public string activityEndTime = "2027-01-07 00:00:00";
    // Plays given each day.
    public int activityPlayCount = 3;
    // The budgets of a run: [0] and [1] the lowest and highest target, [2] the budget after a
    // revive, [3] the base that the presents of a win are counted from.
    public int[] activityBaseSec = { 30, 40, 45, 60 };
    public int[] activityBaseStep = { 50, 80, 100, 120 };

    // Get each event (its name) of a rewarded video and of an interstitial.
    public Action<string> yodo1RewardVideoDelegate;
    public Action<string> yodo1InterstitialAdDelegate;

    void Awake()
    {
        Yodo1U3dAds.RewardVideoDelegate = adEvent => Relay(yodo1RewardVideoDelegate, adEvent);
        Yodo1U3dAds.InterstitialAdDelegate = adEvent => Relay(yodo1InterstitialAdDelegate, adEvent);
    }

    static void Relay(Action<string> receiver, string adEvent)
    {
        if (receiver != null)
        {
            receiver(adEvent);
        }
    }

    public static bool VideoIsReady()
    {
        return Yodo1U3dAds.VideoIsReady();
    }

    public static void ShowVideo()
    {
        Yodo1U3dAds.ShowVideo();
    }

    public static bool InterstitialIsReady()
    {
        return Yodo1U3dAds.InterstitialIsReady();
    }

    public static void ShowInterstitial()
    {
        Yodo1U3dAds.ShowInterstitial();
    }

    /// <summary>
    /// True the first time it is asked on a day (the date is kept under the three keys), false on
    /// later asks that day.
    /// </summary>
    public static bool isNewDay(string yearKey, string monthKey, string dayKey)
    {
        DateTime today = UnbiasedTime.Now;
        if (PlayerPrefs.GetInt(yearKey) == today.Year && PlayerPrefs.GetInt(monthKey) == today.Month && PlayerPrefs.GetInt(dayKey) == today.Day)
        {
            return false;
        }
        PlayerPrefs.SetInt(yearKey, today.Year);
        PlayerPrefs.SetInt(monthKey, today.Month);
        PlayerPrefs.SetInt(dayKey, today.Day);
        return true;
    }

    /// <summary>
    /// The time left until the activity ends; negative once it is over.
    /// </summary>
    public TimeSpan GetActivityCooldownTime()
    {
        return DateTime.Parse(activityEndTime, CultureInfo.InvariantCulture) - UnbiasedTime.Now;
    }

    public bool isAfterActivity()
    {
        return GetActivityCooldownTime().Ticks <= 0;
    }

    // The holiday events' dates, "yyyy-MM-dd HH:mm:ss"
    // local time: [0] the start, [1] the event's name, [2] the end; the Yodo1 missions switch; the
    // holiday menu's back button and the main menu's holiday entrance button.
    public string[] chineseNewYearData = { "2027-01-20 00:00:00", "ChineseNewYear", "2027-02-20 00:00:00" };
    public string[] janpanHolidayData = { "2027-04-29 00:00:00", "JanpanHoliday", "2027-05-08 00:00:00" };
    public bool isActiveYodo1Mission;
    // The launch tile of a holiday launcher gift.
    public int CNYLaunchIndex;
    public GameObject HolidayBackButton;
    public GameObject holidayEntranceButton;
    // Set while a screen reports its own analytics (the holiday menu).
    public bool notNormalAnalytic;

    string[] holidayData
    {
        get { return HolidayMenu.holidayType == HolidayMenu.HolidayType.CHINESENEWYEAR ? chineseNewYearData : janpanHolidayData; }
    }

    public bool isHolidayActive()
    {
        return UnbiasedTime.Now >= DateTime.Parse(holidayData[0], CultureInfo.InvariantCulture);
    }

    public bool isAfterHoliday()
    {
        return UnbiasedTime.Now >= DateTime.Parse(holidayData[2], CultureInfo.InvariantCulture);
    }

    public void isShowHolidayEntranceButon(bool show)
    {
        if (holidayEntranceButton != null)
        {
            holidayEntranceButton.SetActive(show);
        }
    }

    // The New Year packs (their product ids), sold until newYearEndTime (local time).
    public string[] exclusionLimitCharacterNames = new string[0];
    public string newYearEndTime = "2027-01-01 00:00:00";

    /// <summary>
    /// The time left to buy the New Year packs; negative once it is over.
    /// </summary>
    public TimeSpan showNewYearCooldownTime
    {
        get { return DateTime.Parse(newYearEndTime, CultureInfo.InvariantCulture) - UnbiasedTime.Now; }
    }

    public bool isExclusionLimitCharacterName(string productId)
    {
        return Array.IndexOf(exclusionLimitCharacterNames, productId) >= 0;
    }

    // Characters held back by name: the exclusive ones (given only by
    // the activity and the shop) and those the prize machine never gives.
    public string[] exclusionCharacterNames = new string[0];
    public string[] exclusionNoGaChaCharacterNames = new string[0];

    public bool isExclusionCharacterName(string characterName)
    {
        return Array.IndexOf(exclusionCharacterNames, characterName) >= 0;
    }

    public bool isExclusionNoGaChaCharacterName(string characterName)
    {
        return Array.IndexOf(exclusionNoGaChaCharacterNames, characterName) >= 0;
    }

    // On, the character select turntable keeps its order and selection during
    // the activity; off, it opens on the list's second character while the activity runs.
    public bool sortCharacter = true;

    public bool isSortCharacter()
    {
        return sortCharacter;
    }
}
