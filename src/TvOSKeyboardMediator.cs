/// <summary>
/// The on-screen keyboard's mediator; the keyboard asks it for the remote's input controller to
/// focus its keys.
/// </summary>
public class TvOSKeyboardMediator : TvOSScreenMediator
{
	public TvOSInputController GetInputController()
	{
		return inputController;
	}
}
