/*
 * Shows the follow-social buttons for the current pack. A reward offer matches when the lowercased
 * pack name contains "_" plus its social name and its URL has not been opened; the button with the
 * same social type is then given that reward and shown. Every refresh first hides all buttons and
 * the background, and on TV builds nothing is shown again.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockPackByFollowSocial : MonoBehaviour 
{
	[System.Serializable]
	public class SocialButton
	{
		public FollowSocialReward.SocialType socialType;
		public OpenSocialUrlButton button;
	}

	[SerializeField] GameObject bkgSocial;
	[SerializeField] List<SocialButton> socialButtons = new List<SocialButton>();
	[SerializeField] List<GameObject> followSocialData = new List<GameObject>();

	string packName = string.Empty;

	void Awake()
	{
		foreach (var v in socialButtons) {
			// Each click re-runs the refresh with the stored pack name.
			v.button.onClick.Add(new EventDelegate(UpdateFollowSocialButton));

		}
	}
	
	public void UpdateFollowSocialButton(string newPackName)
	{
		packName = newPackName.ToLower();
		UpdateFollowSocialButton();
	}

	public void UpdateFollowSocialButton()
	{
		if(bkgSocial)
			bkgSocial.SetActive(false);

		foreach (var b in socialButtons) {
			b.button.gameObject.SetActive(false);			
		}

		if(Settings.TvVersion) return;

		foreach (var d in followSocialData) {
			
			var datas = d.GetComponentsInChildren<FollowSocialReward>(); 
		

			foreach (var data in datas) {
				// A social named "Foo" gives "_foo", which matches a pack named "pack_foo".
				string socialType = string.Format("_{0}", data.social).ToLower() ;
				if(packName.Contains(socialType) && !data.GetSocialData().OpenUrl){
					
					SocialButton sb = socialButtons.Find(a => a.socialType == data.type);

					if(sb != null)
					{
						sb.button.urlAndReward = data;
						sb.button.gameObject.SetActive(true);

						if(bkgSocial)
							bkgSocial.SetActive(true);
					}

				}
			}
		}
	}


}
