/// <summary>
/// Car paint regions, one per body part, plus ALL for every region.
/// </summary>
public enum CarPaintDetail
{
	DOORS,
	FRONT_BUMPER,
	REAR_BUMPER,
	HOOD,
	MAIN,
	MIRRORS,
	SPOILER,
	TOP,
	TRUNK,
	ALL
}
