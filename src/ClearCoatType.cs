/// <summary>
/// Clear-coat finish kinds: gloss, matte, metallic, pearl or normal paint.
/// </summary>
public enum ClearCoatType
{
	GLOSS,
	MATTE,
	METALLIC,
	PEARL,
	NORMAL
}
