namespace com.selsario.services
{
  /// <summary>
  /// Outcome of a save service call.
  /// </summary>
  public enum SaveServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
  }
}
