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

        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void LogException(System.Exception exception) => System.Console.WriteLine("Exception: " + exception);
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Profiler samples: marks only, nothing is measured.</summary>
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
