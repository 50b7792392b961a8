/// <summary>
/// The worlds of the game. AllWorlds and RandomWorld stand for no one world.
/// </summary>
public enum WorldType
{
    AllWorlds = -1,
    RandomWorld = -2,
}
