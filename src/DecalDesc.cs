/// <summary>
/// What a library decal is drawn from: a picture, or a shape filled with the decal's colour.
/// </summary>
public static class DecalDesc
{
	public enum DecalType
	{
		Image,
		Shape
	}
}
