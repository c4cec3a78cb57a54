using System.Collections.Generic;

/// <summary>
/// Named instances of one type, such as the race cars by driver name. A null name is the empty
/// name; registering under a taken name replaces the entry.
/// </summary>
public class SingletonesHolder<T> where T : class {

    readonly Dictionary<string, T> instances = new Dictionary<string, T> ();

    public void Register (T obj, string name) {
        instances[name ?? string.Empty] = obj;
    }

    /// <summary>
    /// Drops every name the object is registered under.
    /// </summary>
    public void Unregister (T obj) {
        var names = new List<string> ();
        foreach (var pair in instances) {
            if (ReferenceEquals (pair.Value, obj)) {
                names.Add (pair.Key);
            }
        }
        names.ForEach (n => instances.Remove (n));
    }

    public T Resolve (string name = null) {
        T obj;
        instances.TryGetValue (name ?? string.Empty, out obj);
        return obj;
    }
}
