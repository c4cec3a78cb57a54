namespace dependency {

    /// <summary>
    /// Base for plain classes whose [Dependency] fields are filled before the derived constructor
    /// body runs, so that body can already use them.
    /// </summary>
    public class DependencyTarget {

        public DependencyTarget () {
            this.ResolveDependencies ();
        }
    }
}
