namespace dr3d.model
{
  /// <summary>
  /// Paintable car part, in the order of CarPaintDetail; ALL is last, so its value is the number
  /// of parts.
  /// </summary>
  public enum PaintDetail
  {
    DOORS = 0,
    FRONT_BUMPER = 1,
    REAR_BUMPER = 2,
    HOOD = 3,
    MAIN = 4,
    MIRRORS = 5,
    SPOILER = 6,
    TOP = 7,
    TRUNK = 8,
    ALL = 9,
  }
}
