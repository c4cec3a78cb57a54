namespace dependency {

    /// <summary>
    /// A registration written as a method: returns the object and tells whether its [Dependency]
    /// fields still need filling.
    /// </summary>
    public delegate object InstancyGetter (out bool resolve);
}
