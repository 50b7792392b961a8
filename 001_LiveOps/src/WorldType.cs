/// <summary>
/// The worlds of the game. AllWorlds and RandomWorld stand for no one world.
/// </summary>
public enum WorldType
{
    // The timed activity's world.
    Yodo1Activity = 6,
    AllWorlds = -1,
    RandomWorld = -2,
}
