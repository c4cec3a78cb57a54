// Stand-in for Unity's jvalue: one argument of a JNI call.
using System;

namespace UnityEngine
{
    public struct jvalue
    {
        public bool z;
        public long j;
        public IntPtr l;
    }
}
