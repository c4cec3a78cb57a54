namespace com.selsario.services
{
  /// <summary>
  /// Operation asked of the support service.
  /// </summary>
  public enum ServiceOpp
  {
    SupportRequest = 0,
    SolutionCheck = 1,
    StatusCheck = 2,
    SupportChampionship = 3,
    AdvertisingInfo = 4,
  }
}
