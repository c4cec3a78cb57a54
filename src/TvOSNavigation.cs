/// <summary>
/// A frame under a control that the TV remote can focus; the focus border takes its size. The
/// control is the frame's parent.
/// </summary>
public class TvOSNavigation : UIWidget
{
	/// <summary>
	/// While set, the remote does not move the focus away, so the screen can move the control
	/// itself (the upgrade slots do).
	/// </summary>
	public bool isFixed;
}
