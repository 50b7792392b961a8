// Stand-in for the Yodo1 U3D SDK's ad service Yodo1U3dAds (not this project's code): a video and an
// interstitial are always ready, and showing one finishes it at once, so the game's reward paths run.
using System;

public static class Yodo1U3dAds
{
    public const string AdEventShowSuccess = "AdEventShowSuccess";
    public const string AdEventFinish = "AdEventFinish";
    public const string AdEventClose = "AdEventClose";

    // Set by the game: receive each ad event's name.
    public static Action<string> RewardVideoDelegate;
    public static Action<string> InterstitialAdDelegate;

    public static bool VideoIsReady() { return true; }

    public static bool InterstitialIsReady() { return true; }

    public static void ShowVideo()
    {
        Send(RewardVideoDelegate, AdEventShowSuccess, AdEventFinish, AdEventClose);
    }

    public static void ShowInterstitial()
    {
        Send(InterstitialAdDelegate, AdEventShowSuccess, AdEventClose);
    }

    static void Send(Action<string> receiver, params string[] adEvents)
    {
        foreach (string adEvent in adEvents)
        {
            if (receiver != null) receiver(adEvent);
        }
    }
}
