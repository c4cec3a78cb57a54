/*
 * Maps source strings to translations for the selected language and serves them through the static
 * Process calls. Awake keeps one persistent instance, builds str2key from each key's text to its
 * index, and then selects the configured language or, in debug mode, a generated placeholder
 * locale. Selecting a language points current at one Locale's translates list, which is indexed in
 * parallel with keys, so entry i translates keys[i]. Lookups fall back to the key text when no
 * translation exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocaleContainer : MonoBehaviour
{
	[Serializable]
	public class Locale
	{
		public string lang;
		/// <summary>
		/// BACK_TO_KEY means the locale uses its own translates; any other value redirects
		/// SelectLang to that language's locale.
		/// </summary>
		public Lang mappingOf = Lang.BACK_TO_KEY;
		public List<string> translates = new List<string> ();
	};

	[Serializable]
	public class Key
	{
		public int fontMask;
		public string text;
		public string source = null;
		public bool toTranslate = false;
	};

	public enum Font
	{
		HandelGothicBT = (1 << 0),
		HandelGothicBT_Italic = (1 << 1),
		kalinga = (1 << 2),
		kalingab = (1 << 3),
		LegacyFont = (1 << 4),
	}
	
	/// <summary>
	/// Unmatched names, including ones with neither font marker, fall back to HandelGothicBT.
	/// </summary>
	public static Font Name2Font(string name)
	{
		if( name.Contains("HandelGothicBT SDF Italic") )
			return Font.HandelGothicBT_Italic;
		if( name.Contains("HandelGothicBT SDF Normal") )
			return Font.HandelGothicBT;
		if( name.Contains("kalinga SDF") )
			return Font.kalinga;
		if( name.Contains("kalingab SDF") )
			return Font.kalingab;
		return Font.HandelGothicBT;
	}

	public enum Lang
	{
		None = 0,
		ENG = 1,
		RUS = 2,
		ITA = 3,
		POR = 4,
		GER = 5,
		SPA = 6,
		FRE = 7,
		ESP_USA = 8,
		TRICOLOR = 9,
		// magick. Show key as translate
		BACK_TO_KEY = 31
	};

	public List<Key> keys = new List<Key> ();
	public List<Locale> translation = new List<Locale> ();
	public List<string> resoledKeys = new List<string> ();

	[HideInInspector]
	public List<string> fonts = new List<string> ();

	public bool debugMode;

	public Lang Current {get {return currLang;}}

	public Lang lang;
	public bool disable = false;
	
	private Dictionary<string, int> str2key = new Dictionary<string, int> ();
	private List<string> current;
	private static LocaleContainer _instance = null;
	private Lang currLang;

	public static LocaleContainer Instance {get {return _instance;}}

	/// <summary>
	/// A second container destroys only this component and leaves the first instance in place.
	/// </summary>
	void Awake ()
	{
		if (_instance != null) {
			Debug.LogError ("Duplicated LocaleContainer");
			Destroy (this);
			return;
		}

		Init ();
	}

	private void Init ()
	{
		if( disable )
		{
			Destroy(this);
			return;
		}
		// Keys with the same text share one entry, and the later index wins.
		UpdateContainer (str2key);
		current = null;

		DontDestroyOnLoad (gameObject);
		_instance = this;

		if (debugMode) {
			Locale loc = new Locale();
			loc.lang = "dbg";

			for (int i = 0; i < keys.Count; i++) {
				string s = "dbg_" + i;
				// Appends one placeholder per consecutive index found, so "Hi {0} {1}" at index 4
				// gives "dbg_4{0}{1}"; the scan stops at the first missing index, so text with
				// only "{1}" gets none.
				for( int j=0; keys[i].text.Contains("{"+j+"}"); j++ )
					s = s + "{" + j + "}";
				loc.translates.Add (s);
			}
			translation.Add (loc);
			current = loc.translates;
		} else if (lang != Lang.None) {
			SelectLang (lang);
		}
	}

	/// <summary>
	/// A stored LangSelected of 0 means unset; it is filled once from the system language, written
	/// back to the profile, and then applied.
	/// </summary>
	public void SelectUserLang(NetworkModel.Profile profile)
	{
		if (profile.LangSelected == 0)
		{
			SystemLanguage lang = Application.systemLanguage;
			switch (lang)
			{
				case SystemLanguage.English:    profile.LangSelected = (int)Lang.ENG; break;
				case SystemLanguage.French:     profile.LangSelected = (int)Lang.FRE; break;
				case SystemLanguage.German:     profile.LangSelected = (int)Lang.GER; break;
				case SystemLanguage.Italian:    profile.LangSelected = (int)Lang.ITA; break;
				case SystemLanguage.Portuguese: profile.LangSelected = (int)Lang.POR; break;
				case SystemLanguage.Russian:    profile.LangSelected = (int)Lang.RUS; break;
				// Spanish becomes ESP_USA only when the device country is "usa" in any case;
				// GetCuntry returns an empty string on failure, which yields SPA.
				case SystemLanguage.Spanish:    profile.LangSelected = GetCuntry().ToLower() == ("USA").ToLower() ? (int)Lang.ESP_USA : (int)Lang.SPA; break;
				default:						profile.LangSelected = (int)Lang.ENG; break;
			}
		}
		SelectLang((Lang)profile.LangSelected);	
	}
	
	static private string GetCuntry()
	{
		try {
			AndroidJavaClass jc = new AndroidJavaClass("com.selsario.unitybridge.ProxyActivity");
			return jc.CallStatic<string>("GetCountry");
		} catch(Exception ex) {
			Debug.LogException (ex);
		}
		return string.Empty;
	}

	public void UpdateContainer (Dictionary<string, int> _str2key)
	{
		int n = keys.Count;
		_str2key.Clear ();
		for (int i = 0; i < n; i++) {
			_str2key [keys [i].text] = i;
		}
	}

	/// <summary>
	/// Returns false without change when lang is already current. A redirected locale is applied by
	/// recursion, then currLang is set back to the requested language, so selecting POR mapped to
	/// ENG loads ENG's list while Current reports POR. For an unknown language currLang still
	/// changes but current keeps the previous list.
	/// </summary>
	public bool SelectLang (Lang lang)
	{
		Lang l = lang;
		if (currLang == l)
			return false;
		currLang = l;
		string str = l.ToString ();
		for (int i = 0; i < translation.Count; i++) {
			if (translation [i].lang.CompareTo(str) == 0) {
				if (translation [i].mappingOf != Lang.BACK_TO_KEY) {
					bool ret = SelectLang (translation [i].mappingOf);
					currLang = l;
					return ret;
				}
				current = translation [i].translates;
				return true;
			}
		}
		Debug.Log ("Unknown lang " + l);
		return false;
	}

	/// <summary>
	/// Writes result and returns true only when the text is a known key and the current list holds
	/// a non-empty entry at its index; otherwise result is left untouched.
	/// </summary>
	public static bool Process (string text, ref string result)
	{
		if (text == null || Instance == null) {
			return false;
		}
		int id;
		if (_instance.str2key.TryGetValue (text, out id)) {
			if (_instance.current == null) {
				return false;
			}
			if (_instance.current [id] != null && _instance.current [id].Length > 0) {
				result =_instance.current [id];
				return true;
			} else {
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the key text when no language is loaded or the entry is null or empty, and returns
	/// the input unchanged when it is not a key.
	/// </summary>
	public static string Process (string text)
	{
		if (text == null || Instance == null) {
			return text;
		}
		int id;
		if (_instance.str2key.TryGetValue (text, out id)) {
			if (_instance.current == null) {
				return _instance.keys [id].text;
			}
			if (_instance.current [id] != null && _instance.current [id].Length > 0) {
				return _instance.current [id];
			} else {
				return _instance.keys [id].text;
			}
		}
		return text;
	}
}
