/// <summary>
/// Input and race event identifiers, from gears and gas to nitro and launch.
/// </summary>
public enum EventIds
{
	GEAR,
	GAS,
	HAND_BRAKE,
	LEFT,
	RIGHT,
	SWIPE_REARRANGE,
	SHOOT,
	PROGRAMMED_REARRANGE,
	NITRO,
	DRIFT,
	TURBO,
	LAUNCH,
	GEAR_DOWN,
	PSEUDO_GAS
}
