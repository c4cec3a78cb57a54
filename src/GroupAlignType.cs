/// <summary>
/// Alignment modes for a group: four edges or two axes.
/// </summary>
public enum GroupAlignType
{
	Right,
	Left,
	Top,
	Bottom,
	Vertical,
	Horizontal
}
