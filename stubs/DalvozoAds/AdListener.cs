// Stand-in for the DalvozoAds ad library's listener delegate (not this project's code).
namespace DalvozoAds
{
    /// <summary>Called with an ad's state (as the provider names it) and the provider's tag.</summary>
    public delegate void AdListener(string state, string tag);
}
