// Stand-in for the DalvozoAds ad library's provider interface (not this project's code): the members
// the game's ad providers implement.
namespace DalvozoAds
{
    public interface AdProvider
    {
        void Initialise();
        void SetIncentivisedDisplayListener(AdListener listener);
        bool IsIncentivisedAvailable();
        void ShowIncentivised();
    }
}
