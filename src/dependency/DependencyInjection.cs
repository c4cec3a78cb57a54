using System;
using System.Collections.Generic;
using UnityEngine;

namespace dependency {

    /// <summary>
    /// Container of objects looked up by type and name. A later registration under the same type
    /// and name replaces the earlier one; an object unregisters only its own entry.
    /// </summary>
    public class DependencyInjection {

        class GetterProxy : IInstancyProxy {
            readonly InstancyGetter getter;

            public GetterProxy (InstancyGetter getter) {
                this.getter = getter;
            }

            public object Get (out bool resolve) {
                return getter (out resolve);
            }
        }

        readonly Dictionary<KeyValuePair<Type, string>, IInstancyProxy> entries = new Dictionary<KeyValuePair<Type, string>, IInstancyProxy> ();

        static KeyValuePair<Type, string> Key (Type type, string name) {
            return new KeyValuePair<Type, string> (type, name ?? string.Empty);
        }

        public void Register (Type type, IInstancyProxy proxy, string name) {
            entries[Key (type, name)] = proxy;
        }

        public void Register (Type type, InstancyGetter getter, string name) {
            Register (type, new GetterProxy (getter), name);
        }

        public void Unregister (Type type, object obj, string name) {
            var key = Key (type, name);
            IInstancyProxy proxy;
            bool resolve;
            if (entries.TryGetValue (key, out proxy) && !(proxy is TypeInstProxy) && ReferenceEquals (proxy.Get (out resolve), obj)) {
                entries.Remove (key);
            }
        }

        /// <summary>
        /// Returns null when nothing is registered; unless optional, that is logged as an error.
        /// </summary>
        public object Resolve (Type type, string name, bool optional) {
            IInstancyProxy proxy;
            if (!entries.TryGetValue (Key (type, name), out proxy)) {
                if (!optional) {
                    Debug.LogError (string.Format ("Dependency {0} \"{1}\" is not registered", type.Name, name));
                }
                return null;
            }
            bool resolve;
            var obj = proxy.Get (out resolve);
            if (resolve && obj != null) {
                obj.ResolveDependencies ();
            }
            return obj;
        }
    }
}
