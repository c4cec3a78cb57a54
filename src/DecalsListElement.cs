/*
 * List entry for one decal: it holds the decal's description and isNew flag, shows the decal's
 * icon tinted with the description's color, and drives an Animator bool "toggleOn" for the
 * highlight. Selection can come from DecalsList through SetSelection or from the NGUI toggle,
 * whose change handler Awake hooks up.
 */
using UnityEngine;
using System;
using CarVisual;

public class DecalsListElement : MonoBehaviour
{

	public UITexture icon;
	public UILabel txtTittle;
	public UILabel txtNumber;

	public CarDecalDesc decalDesc;
	public bool isNew;

	[SerializeField] UIToggle toggle;
	[SerializeField] UICenterOnClick centerOnClick;



	public event Action<DecalsListElement> OnClickElement;

	public DecalsListElement(CarDecalDesc carDecalDesc)
	{
		SetDecal(carDecalDesc);
	}

	void Awake()
	{
		if(!toggle) toggle = GetComponent<UIToggle>();

		if(toggle)
		{
			toggle.onChange.Add(new EventDelegate(OnToggle));
		}

		if(!centerOnClick) centerOnClick = GetComponent<UICenterOnClick>();
	}



	public void SetDecal(CarDecalDesc carDecalDesc)
	{

		if(carDecalDesc == null) return;
		decalDesc = carDecalDesc;
		InitIcon();
	}

	public void InitIcon(){

		if(icon == null)
		{
			icon = new UITexture();
		} 

		// Sets the description's own alpha to 255 before tinting, so the icon shows opaque and the
		// stored description keeps that alpha.
		icon.mainTexture = DecalLibrary.instance.FindDecal(decalDesc.packId, decalDesc.decalId).icon;

		decalDesc.color.a = 255;
		icon.color = decalDesc.color;


	}
	
	CarDecalDesc GetCarDecalDesc()
	{
		return decalDesc;
	}

	public void SetSelection(bool isSelect)
	{
		Animator anim = GetComponent<Animator>();
		anim.SetBool("toggleOn", isSelect);
		// When selecting, also triggers UICenterOnClick, if present, to center this entry.
		if(isSelect && centerOnClick != null)
			centerOnClick.OnClick();
	}

	void OnToggle()
	{
		SetSelection(toggle.value);
	}

	void OnClick()
	{
		if(OnClickElement != null)
			OnClickElement(this);
	}
}
