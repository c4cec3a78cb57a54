// Stand-in for Unity's AndroidJNI: there is no Java VM; classes, methods and strings get handles, and a call is
// logged with its arguments read by the method's signature.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        static readonly List<string> handles = new List<string> { null };

        static IntPtr Handle(string value)
        {
            handles.Add(value);
            return (IntPtr)(handles.Count - 1);
        }

        static string Named(IntPtr handle) => (int)handle > 0 && (int)handle < handles.Count ? handles[(int)handle] : null;

        /// <summary>
        /// Each name gets a new nonzero handle, even for a class or method that does not exist;
        /// Unity's answers zero when it finds nothing.
        /// </summary>
        public static IntPtr FindClass(string name) => Handle(name);
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => Handle(name + sig);
        public static IntPtr NewGlobalRef(IntPtr obj) => obj;
        public static IntPtr NewStringUTF(string bytes) => Handle(bytes);

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            string method = Named(methodID) ?? "?()";
            string sig = method.Substring(method.IndexOf('('));
            var values = new List<string>();
            for (int i = 1, n = 0; sig[i] != ')' && n < args.Length; i++, n++)
            {
                char kind = sig[i];
                if (kind == 'L')
                    i = sig.IndexOf(';', i);
                values.Add(kind == 'L' ? Named(args[n].l) : kind == 'Z' ? args[n].z.ToString() : args[n].j.ToString());
            }
            Debug.Log("AndroidJNI " + Named(clazz) + "." + method.Substring(0, method.IndexOf('(')) + "(" + string.Join(", ", values) + ")");
        }
    }
}
