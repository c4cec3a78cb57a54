namespace com.selsario.services
{
  /// <summary>
  /// Outcome of a login service call.
  /// </summary>
  public enum LoginServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
    NotCorrectUserNameOrPassword = 3,
    DublicateUserName = 4,
  }
}
