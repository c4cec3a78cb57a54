/*
 * Shows the decals of the pack picked in DecalSetList. Start wires each icon's click and
 * initialises the category list once. Update watches for a change of selection, then refills the
 * icons and refreshes the follow-social lock. Clicking an icon sends a copy of its decal to the
 * decals customisation screen and pops this screen.
 */
using UnityEngine;
using System.Collections.Generic;
using CarVisual;

public class DecalSelestionScreen : IScreen {

	[SerializeField]
	private List<DecalsListElement> decalIcons;
	[SerializeField]
	private DecalSetList    categories;
	[SerializeField]
	private LockPackByFollowSocial lockPackByFollowSocial;

	private DecalPack pack;
	private bool initialized = false;
	private string selectedPackId = string.Empty;

	private void Start () {
		foreach (DecalsListElement i in decalIcons) {
			i.OnClickElement += OnClickDecalsListElement;
		}
		init();

	}
	
	//callback on pushing certain 'decal' icon
	private void OnClickDecalsListElement( DecalsListElement selected){
		// A copy is sent so the added decal stays separate from the icon's own description.
		CarDecalDesc copy = new CarDecalDesc();
		copy.CopyFrom( selected.decalDesc);

		CustomizationDecalsScreen screen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
		if (screen != null) {
			screen.AddDecal( copy);
		}
		ScreenController.instance.PopScreen();
	}


	private void init() {
		
		if (initialized)
			return;

		categories.Init();
		initialized = true;
	}

	public override void OnPush () {
		init();
	}

	private void RefreshIcons() {
		// All icons are hidden, then the pack's decals fill the first slots; the list needs at
		// least as many icons as the pack has decals.
		for (int i = 0; i < decalIcons.Count; i++) {
			decalIcons[i].gameObject.SetActive( false);
		}
		
		pack = categories.selected;
		for (int i = 0; i < pack.decals.Length; i++) {
			decalIcons[i].gameObject.SetActive( true);
			decalIcons[i].icon.mainTexture = pack.decals[i].icon;
			decalIcons[i].decalDesc.Init( pack.packId, pack.decals[i].decalId);
		}
	}

	private void Update() {
		// Icons are refilled only when this name differs from the stored pack id.
		if (categories.selectedDecal.name != selectedPackId) {
			selectedPackId = categories.selected.packId;

			RefreshIcons();
			lockPackByFollowSocial.UpdateFollowSocialButton(selectedPackId);
		}
	}
}
