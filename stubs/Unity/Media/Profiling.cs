// Stand-in for Unity.Profiling's ProfilerMarker: no profiler runs here, so a marker only opens and closes its scope.
using System;

namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        public static ProfilerCategory Scripts => default;
    }

    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(ProfilerCategory category, string name) { }
        public AutoScope Auto() => default;

        public readonly struct AutoScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
