using System;
using UnityEngine.Profiling;

/// <summary>
/// A named profiler sample for a using block: the sample begins at Start and ends at Dispose.
/// </summary>
public struct ProfilerBlock : IDisposable
{
    public static ProfilerBlock Start(string name)
    {
        Profiler.BeginSample(name);
        return new ProfilerBlock();
    }

    public void Dispose()
    {
        Profiler.EndSample();
    }
}
