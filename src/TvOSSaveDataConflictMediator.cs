/// <summary>
/// Refocuses the first active control whenever the save-conflict screen changes state.
/// </summary>
public class TvOSSaveDataConflictMediator : TvOSScreenMediator
{
	private SaveDataConflictScreen saveScreen { get { return screen as SaveDataConflictScreen; } }

	protected override void OnInited()
	{
		base.OnInited();
		saveScreen.OnStateChanged += inputController.SetFirstActiveControl;
	}
}
