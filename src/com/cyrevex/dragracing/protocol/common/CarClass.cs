namespace com.cyrevex.dragracing.protocol.common
{
  /// <summary>
  /// Car class on the wire; value 1 is the first chapter class (the game maps 1 to its class 11).
  /// </summary>
  public enum CarClass
  {
    Chapter1 = 1,
    Chapter2 = 2,
    Chapter3 = 3,
    Chapter4 = 4,
    Chapter5 = 5,
    Chapter6 = 6,
  }
}
