// Stand-in for the DalvozoAds ad library's provider interface (not this project's code): the members
// the game's ad providers implement.
namespace DalvozoAds
{
    public interface AdProvider
    {
        void Initialise();
        void Update();
        void SetIncentivisedDisplayListener(AdListener listener);
        bool IsIncentivisedAvailable();
        void ShowIncentivised();
        void FetchIncentivised();
        void SetInterstitialDisplayListener(AdListener listener);
        bool IsInterstitialAvailable();
        void ShowInterstitial();
        void FetchInterstitial();
        void TestSuite();
        bool IsPromoAvailable(string name);
        void ShowPromo(string name);
        string GetProviderName();
    }
}
