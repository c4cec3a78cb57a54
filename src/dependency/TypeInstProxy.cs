using System;

namespace dependency {

    /// <summary>
    /// Registration of a type built on first request with its parameterless constructor; the same
    /// instance is handed out afterwards. Its [Dependency] fields are filled once, right after it is
    /// built (a DependencyTarget fills its own).
    /// </summary>
    public class TypeInstProxy : IInstancyProxy {

        readonly Type type;
        object instance;

        public TypeInstProxy (Type type) {
            this.type = type;
        }

        public object Get (out bool resolve) {
            resolve = false;
            if (instance == null) {
                instance = Activator.CreateInstance (type);
                resolve = !(instance is DependencyTarget);
            }
            return instance;
        }
    }
}
