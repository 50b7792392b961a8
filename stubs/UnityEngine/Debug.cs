// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
namespace UnityEngine
{
    /// <summary>Writes the game's log to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }
}
