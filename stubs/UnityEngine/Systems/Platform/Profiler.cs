// Stand-in for Unity's Profiler: the heap in use is the managed heap's size.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static uint usedHeapSize => (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
    }
}
