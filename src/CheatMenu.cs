/// <summary>
/// Debug switches; all stay off unless set by hand.
/// </summary>
public static class CheatMenu
{
    /// <summary>
    /// Treats every map point, mode and tutorial-gated feature as unlocked.
    /// </summary>
    public static bool unlockAll;
}
