using System.Collections.Generic;

/// <summary>
/// Toggles for a car's stock presets, each showing its preset's main colour; presets past the
/// number of toggles are not offered.
/// </summary>
public class CarColorList : ToggleSelector
{
	private string _carName;
	private readonly List<int> _presetIds = new List<int>();

	public string carName
	{
		get { return _carName; }
		set
		{
			if (_carName == value)
			{
				return;
			}
			_carName = value;
			_presetIds.Clear();
			CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(value);
			foreach (CarVisualPreset preset in settings.Presets)
			{
				if (preset.Id != Settings.customPresetId && _presetIds.Count < toggles.Count)
				{
					_presetIds.Add(preset.Id);
				}
			}
			for (int i = 0; i < toggles.Count; i++)
			{
				toggles[i].gameObject.SetActive(i < _presetIds.Count);
				UIWidget swatch = i < _presetIds.Count ? toggles[i].GetComponentInChildren<UIWidget>() : null;
				if (swatch != null)
				{
					swatch.color = settings.GetCarPaintById(settings.GetPresetById(_presetIds[i]).PaintId).palette[0];
				}
			}
		}
	}

	/// <summary>
	/// The id of the chosen preset; setting an id not offered selects none.
	/// </summary>
	public int presetId
	{
		get { return _presetIds[selected]; }
		set { selected = _presetIds.IndexOf(value); }
	}
}
