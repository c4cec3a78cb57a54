/// <summary>
/// Nitro effect variants for slalom and drag races.
/// </summary>
internal enum NitroEffectType
{
	Slalom,
	Drag
}
