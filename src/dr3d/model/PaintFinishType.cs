namespace dr3d.model
{
  /// <summary>
  /// Paint finish of a custom paint.
  /// </summary>
  public enum PaintFinishType
  {
    GLOSS = 0,
    MATTE = 1,
    METALLIC = 2,
    PEARL = 3,
    NORMAL = 4,
    CARBON_GLOSS = 5,
  }
}
