namespace com.cyrevex.dragracing.autogen
{

  /// <summary>
  /// Account the purchase checks are made for. Nothing in the game sets LocalId, so it stays
  /// empty until something does.
  /// </summary>
  public static class AccountInformation
  {
    public static string LocalId = string.Empty;
  }

}
