using System;

/// <summary>
/// One win conditional of a level; arg is the time limit in seconds for Time.
/// </summary>
[Serializable]
public class SettingWinConditional
{
	public WinConditionalController.Type type;
	public float arg;
}
