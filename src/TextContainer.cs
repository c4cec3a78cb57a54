/*
 * On Awake, moves each entry of the legacy strings list into addTexts with the HandelGothicBT font
 * and then empties strings, so each string is converted once; the component also runs in edit
 * mode.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TextContainer : MonoBehaviour
{
	[Serializable]
	public class AdditionalText
	{
		public string text;
		public LocaleContainer.Font font;
	}
 
	// Convert old version data
	public List<string> strings = new List<string> ();
	
	public List<TextContainer.AdditionalText> addTexts = new List<TextContainer.AdditionalText>();
 
	void Awake()
	{
		foreach (var s in strings) {
			addTexts.Add(new TextContainer.AdditionalText {font=LocaleContainer.Font.HandelGothicBT, text=s});	
		}
		strings.Clear();
	}

}
