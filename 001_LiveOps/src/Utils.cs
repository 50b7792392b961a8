/// <summary>
/// Small helpers shared by the game's scripts; the helpers on objects are extension methods.
/// </summary>
public static class Utils
{
    public static bool IsNotNullOrEmpty(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }
}
