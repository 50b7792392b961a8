/// <summary>
/// The worlds of the game. AllWorlds and RandomWorld stand for no one world.
/// </summary>
public enum WorldType
{
    AllWorlds = -1,
    RandomWorld = -2,
    // The worlds, in the order the world select menu lists them; a world's index is its type.
    Summer = 0,
    Lava = 1,
    Holiday = 2,
    RaceTrack = 3,
    Winter = 4,
    City = 5,
    // The timed activity's world, past the others (Yodo1ActivityControl checks index 6).
    Yodo1Activity = 6,
}
