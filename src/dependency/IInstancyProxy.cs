namespace dependency {

    /// <summary>
    /// Hands out the object registered for a type and name. resolve tells the container to fill the
    /// returned object's [Dependency] fields.
    /// </summary>
    public interface IInstancyProxy {
        object Get (out bool resolve);
    }
}
