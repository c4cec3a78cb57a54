// Stand-in for Unity's AndroidJNI: there is no Java VM, so lookups give a null reference and calls do nothing.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr NewGlobalRef(IntPtr obj) => IntPtr.Zero;
        public static IntPtr NewStringUTF(string bytes) => IntPtr.Zero;

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
        }
    }
}
