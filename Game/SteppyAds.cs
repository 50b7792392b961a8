using DalvozoAds;

/// <summary>
/// The game's ads: the ad providers, asked in order; the first with a rewarded video ready shows it.
/// Its events go to the listener given with the show.
/// </summary>
public static class SteppyAds
{
    static AdProvider[] providers = new AdProvider[0];
    static AdListener incentivisedListener;

    public static void Initialise()
    {
        providers = new AdProvider[] { new AdProvider_Valdedor_UnityPlugin(), new AdProvider_AppLovin(), new AdProvider_HeyZap() };
        foreach (AdProvider provider in providers)
        {
            provider.Initialise();
            provider.SetIncentivisedDisplayListener(OnIncentivised);
        }
    }

    public static bool IsIncentivisedAvailable()
    {
        return GetIncentivisedProvider() != null;
    }

    /// <summary>
    /// Shows a rewarded video; false if no provider has one ready.
    /// </summary>
    public static bool ShowIncentivised(AdListener listener)
    {
        AdProvider provider = GetIncentivisedProvider();
        if (provider == null)
        {
            return false;
        }
        incentivisedListener = listener;
        provider.ShowIncentivised();
        return true;
    }

    static AdProvider GetIncentivisedProvider()
    {
        foreach (AdProvider provider in providers)
        {
            if (provider.IsIncentivisedAvailable())
            {
                return provider;
            }
        }
        return null;
    }

    static void OnIncentivised(string state, string tag)
    {
        UnityEngine.Debug.Log("Ad " + state + " (" + tag + ")");
        if (incentivisedListener != null)
        {
            incentivisedListener(state, tag);
        }
    }
}
