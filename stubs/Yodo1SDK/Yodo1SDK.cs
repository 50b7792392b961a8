// Stand-in for the publisher's subscription service Yodo1SDK (not this project's code): the player
// has no subscription.
public class Yodo1SDK
{
    public static readonly Yodo1SDK Instance = new Yodo1SDK();

    public bool isSteppyVIP { get { return false; } }
}
