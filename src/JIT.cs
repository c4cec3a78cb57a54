using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using Thrift;

/// <summary>
/// Keeps method function pointers in a static list so the methods stay referenced and are not
/// stripped.
/// </summary>
public class JIT
{
    private static List<IntPtr> _methodPtrs = new List<IntPtr>();

    static void Precompile<T>()
    {
        Type t = typeof(T);

        MethodInfo[] methods = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        foreach (MethodInfo method in methods)
        {
            // Generic method definitions have no single function pointer and are skipped.
            if (!method.IsGenericMethod)
            {
                _methodPtrs.Add(method.MethodHandle.GetFunctionPointer());
            }
        }
    }

    /// <summary>
    /// Function is never called, but inside we call methods which added to scripting pipeline and precompiled. Standart methods of MicroLinq, for example.
    /// </summary>
    public static void Precompile ()
    {
        var lst = new List<string> {null};
        MicroLinq.Last (lst);

        Thrift.Transport.TMemoryBuffer.Serialize(Settings.Instance.profile);
    }
}
