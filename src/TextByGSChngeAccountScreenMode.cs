/*
 * Serializable pair of a text and the GSChangeAccountScreenMode it belongs to.
 */
using System;
using UnityEngine;


[Serializable]
public class TextByGSChngeAccountScreenMode
{
	public string Text;
	public GSChangeAccountScreenMode Mode; 
}
