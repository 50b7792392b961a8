/*
 * Holds the event names as constants. customEvent widens a string-valued map into the
 * object-valued one Unity Analytics takes, then sends it under the given name.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// The game's analytics events: their names, and customEvent that sends one with its values.
/// </summary>
public static class Yodo1CurrentAnalytics
{
    /// <summary>
    /// Each constant's value is its own name, which is the string the event is sent under.
    /// </summary>
    public const string Yodo1Swrve_Setting = "Yodo1Swrve_Setting";
    public const string Yodo1Swrve_Costumes = "Yodo1Swrve_Costumes";
    public const string Yodo1Swrve_Missions = "Yodo1Swrve_Missions";
    public const string Yodo1Swrve_CattyWalk = "Yodo1Swrve_CattyWalk";
    public const string Yodo1Analytics_HolidayGet = "Yodo1Analytics_HolidayGet";
    public const string Yodo1Analytics_HolidayBuy = "Yodo1Analytics_HolidayBuy";
    public const string Yodo1Analytics_HolidayEntrance = "Yodo1Analytics_HolidayEntrance";
    public const string Yodo1Swrve_IAP = "Yodo1Swrve_IAP";
    public const string Yodo1Swrve_Revive = "Yodo1Swrve_Revive";
    public const string Yodo1Swrve_Gacha = "Yodo1Swrve_Gacha";
    public const string Yodo1Swrve_CoinConsume = "Yodo1Swrve_CoinConsume";
    public const string Yodo1Swrve_CoinGet = "Yodo1Swrve_CoinGet";
    public const string Yodo1Swrve_FreeUlock = "Yodo1Swrve_FreeUlock";

    public static void customEvent(string eventName, Dictionary<string, string> values)
    {
        // An empty map sends the event with no parameters; a null map throws in the loop before
        // anything is sent.
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        foreach (KeyValuePair<string, string> entry in values)
        {
            eventData[entry.Key] = entry.Value;
        }
        // The result is discarded, so callers cannot tell whether the event was accepted.
        Analytics.CustomEvent(eventName, eventData);
    }
}
