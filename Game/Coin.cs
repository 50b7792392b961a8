/// <summary>
/// Coins the game pays out; Destination names the counter they are added to.
/// </summary>
public class Coin
{
    /// <summary>
    /// The counter shown after a prize machine launch.
    /// </summary>
    public enum Destination
    {
        CoinCounter_PostLaunch,
        // The run's coin counter.
        CoinCounter,
    }
}
