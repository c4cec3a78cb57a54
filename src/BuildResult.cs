/// <summary>
/// Outcome of a build: succeeded, already up to date, or failed.
/// </summary>
public enum BuildResult {
    Succeded,
    UpToDate,
    Failed,
}
