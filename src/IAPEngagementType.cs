/// <summary>
/// Ways an in-app purchase offer can be shown to the player.
/// </summary>
public enum IAPEngagementType
{
	NONE,
	OVERLAY,
	END_CARD,
	AUTOMATIC
}
