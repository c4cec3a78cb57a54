// Stand-in for the engine's message calls: finds Awake, Start, Update and the other messages by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name), out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            return Find(mb.GetType(), name) != null;
        }

        // Calls the message if the behaviour has it; a returned IEnumerator runs as a coroutine.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null)
                return false;
            object result = Run(mb, m, arg);
            if (result is IEnumerator routine && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                Frames.StartCoroutine(mb, routine, name);
            return true;
        }

        internal static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " that does not exist.");
                return null;
            }
            return Run(mb, m, arg);
        }

        static object Run(MonoBehaviour mb, MethodInfo m, object arg)
        {
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    // Points the references of a copied component at the copies made with it, as Instantiate does.
    internal static class Cloning
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsPrimitive || f.FieldType == typeof(string))
                        continue;
                    object value = f.GetValue(target);
                    object mapped = Copy(value, map, 0);
                    if (!ReferenceEquals(mapped, value))
                        f.SetValue(target, mapped);
                }
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 8)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : value;
            Type type = value.GetType();
            if (value is Array array && !type.GetElementType().IsPrimitive)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Copy(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            if (type.IsClass && type.IsSerializable && !(value is Delegate) && type.Namespace != "System")
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", Flags).Invoke(value, null);
                foreach (FieldInfo f in type.GetFields(Flags))
                    if (!f.IsInitOnly && !f.FieldType.IsPrimitive && f.FieldType != typeof(string))
                        f.SetValue(copy, Copy(f.GetValue(copy), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
