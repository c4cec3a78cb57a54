using UnityEngine;

/// <summary>
/// Localization Usage Example: To localize a simple label, attach to label.
/// For more complex widgets add this script to an empty GameObject, and make it be a child of the widget.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/Localize")]
public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Localization key.
	/// </summary>

	public string key;

	string mLanguage;
	bool mStarted = false;

	/// <summary>
	/// Skips the work when the language has not changed since the last localization.
	/// </summary>
	void OnLocalize (Localization loc)
	{
		if (mLanguage != loc.currentLanguage) Localize();
	}

	/// <summary>
	/// Waits until Start has run so the first localization happens only once.
	/// </summary>
	void OnEnable () { if (mStarted && Localization.instance != null) Localize(); }
	void Start ()
	{
		mStarted = true;
		if (Localization.instance != null) Localize();
	}

	/// <summary>
	/// Localize the widget on the object.
	/// </summary>

	public void Localize ()
	{
		Localization loc = Localization.instance;
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;

		// If no localization key was specified, use the label's text as the key
		if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;

		// If we still don't have a key, leave the value as blank
		string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);

		if (lbl != null)
		{
			// If this is a label used by input, we should localize its default value instead
			UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
			if (input != null && input.label == lbl)
			{
				input.defaultText = val;
			}
			else
			{
				lbl.text = val;
			}
		}
		else if (sp != null)
		{
			// For sprites the localized value is a sprite name, and the size is reset to match it.
			sp.spriteName = val;
			sp.MakePixelPerfect();
		}
		mLanguage = loc.currentLanguage;
	}
}
