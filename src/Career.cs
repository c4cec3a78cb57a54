/*
 * Serves career state from the saved profile through static helpers: current and max chapter,
 * progress per race mode, and which tips were shown. It also keeps one Career object alive across
 * scenes. That object restarts its child objects when the profile changes and shuts them all down
 * when tutorials are stopped. Chapter values are clamped to at least 1. Tip checks turn the tip
 * enum into its cached name and look that name up in the profile's shown-tips collection.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using NetworkModel;
using UnityEngine;

public class Career : MonoBehaviour
{
	public static int currentChapter
	{
		get
		{
			// WeakInstance is tested before use, so this getter returns 1 when there is no
			// settings object; maxChapter goes through Settings.Instance directly instead.
			var settings = Settings.WeakInstance;

			if(settings)
			{
				return Mathf.Max(1, settings.profile.CareerData.CurrentChapter.Chapter);
			}
			
			return 1;
		}
	}

	public static int maxChapter
	{
		get
		{
			return Mathf.Max(1, Settings.Instance.profile.CareerData.CurrentChapter.MaxChapter);
		}
	}

	public static bool upgradeActive
	{
		get
		{
			return TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton) || CheatMenu.unlockAll;
		}
	}
	
	public static string CurrentProgress(LevelsSequence.RaceEventMode progress)
	{
		List<int> available = Settings.Instance.profile.CareerData.CurrentChapter.ModeProgress;

		// The mode's enum value indexes ModeProgress, and a list too short for that index yields
		// "unk" instead of throwing.
		if(available.Count <= (int)progress)
		{
			return "unk";
		}

		return available[(int)progress].ToString();
	}

	public static int CurrentProgressI(LevelsSequence.RaceEventMode progress)
	{
		var available = Settings.Instance.profile.CareerData.CurrentChapter.ModeProgress;

		if(available.Count <= (int)progress)
		{
			return 0;
		}

		return available[(int)progress];
	}

	public static Career instance;
	void Awake()
	{
		// A second Career destroys its own object, so only the first one survives scene loads.
		if(instance)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}

	void Start()
	{
		Settings.Instance.OnProfileChanged += Restart;
	}

	public void Restart()
	{
		// Turning each active child off and on again reruns its disable and enable handlers;
		// inactive children stay inactive.
		for(int i = 0; i < transform.childCount; ++i)
		{
			GameObject go = transform.GetChild(i).gameObject;

			if(go.activeSelf)
			{
				go.SetActive(false);
				go.SetActive(true);
			}
		}
	}

	public void StopAllTutorials()
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			obj.SetActive(false);
		}

		// Adds every tip type's name to the shown list, so TipWasShowed then returns true for each
		// of them.
		string[] names = System.Enum.GetNames(typeof(MenuTips.TipType));

		foreach(string name in names)
		{
			Settings.Instance.profile.CareerData.TipsShowed.Add(name);
		}

		if(ScreenController.instance)
		{
			MenuTips menuTips = ScreenController.instance.GetScreen<MenuTips>(true);

			// The tips screen is popped only if it is on top; any copy left in the stack is then
			// removed, and input is re-enabled on whichever screen is current.
			if(ScreenController.instance.currentScreen == menuTips.name)
			{
				ScreenController.instance.PopScreen(1);
			}

			ScreenController.instance.RemoveScreenFromStack<MenuTips>();

			IScreen prevScreen = ScreenController.instance.current;

			if(prevScreen)
			{
				ScreenController.ScreenInput input = prevScreen.GetComponent<ScreenController.ScreenInput>();

				input.inputAccept = true;
			}
		}

		Settings.Instance.SaveProfile();
	}

	public static bool TipWasShowed(MenuTips.TipType tip)
	{
		string tipTypeStr = null;

		if(!_cachedTipsStrings.TryGetValue(tip, out tipTypeStr))
		{
			tipTypeStr = tip.ToString();
			_cachedTipsStrings.Add(tip, tipTypeStr);
		}
		
		return TipWasShowed(tipTypeStr);
	}

	static Dictionary<MenuTips.TipType, string> _cachedTipsStrings = new Dictionary<MenuTips.TipType, string>();
	public static bool TipWasShowed(string tipTypeStr)
	{
		// When no Career instance exists, every tip counts as shown.
		return !instance || TipWasShowedImpl(Settings.Instance.profile, tipTypeStr);
	}

	public static bool TipWasShowedImpl(NetworkModel.Profile profile, string tipTypeStr)
	{
		return profile.CareerData.TipsShowed.Contains(tipTypeStr);
	}
}
