/// <summary>
/// Reads of the profile's free-form info entries.
/// </summary>
public static class ProfileExt
{
    /// <summary>
    /// The entry under key, or an empty string when there is none.
    /// </summary>
    public static string GetInfo(this NetworkModel.Profile profile, string key)
    {
        string value;
        return profile.Info != null && profile.Info.TryGetValue(key, out value) ? value : string.Empty;
    }
}
