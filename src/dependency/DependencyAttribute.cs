using System;

namespace dependency {

    /// <summary>
    /// Marks a field that ResolveDependencies fills from the default container, by the field's type
    /// and an empty name. A missing required dependency is logged; NotRequired keeps it silent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DependencyAttribute : Attribute {
        public bool NotRequired { get; set; }
    }
}
