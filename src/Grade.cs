/// <summary>
/// Quality grade for an action: not applicable, bad, good or perfect.
/// </summary>
public enum Grade
{
	NA,
	BAD,
	GOOD,
	PERFECT
}
