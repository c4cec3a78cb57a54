/// <summary>
/// Decal camera views; Count after the three views gives their number.
/// </summary>
public enum DecalView
{
	LEFT,
	TOP,
	RIGHT,
	Count
}
