namespace dependency {

    /// <summary>
    /// Registration of an existing object; it is handed out as it is.
    /// </summary>
    public class InstancyProxy<T> : IInstancyProxy where T : class {

        readonly T instance;

        public InstancyProxy (T instance) {
            this.instance = instance;
        }

        public T Instance { get { return instance; } }

        public object Get (out bool resolve) {
            resolve = false;
            return instance;
        }
    }
}
