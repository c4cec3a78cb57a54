/*
 * Shows the achievements button only while SocialHelper reports a signed-in user, checking every
 * frame, and opens the achievements UI on click.
 */
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
	[SerializeField]
	private UIButton button;

	private GameObject cachedButtonGO;

	void Start()
	{
		button.onClick.Add(new EventDelegate(OpenAchievements));

		cachedButtonGO = button.gameObject;
		cachedButtonGO.SetActive (true);
	}

	void Update()
	{
		if (!cachedButtonGO)
		{
			return;
		}
		var isLogin = SocialHelper.instance != null && SocialHelper.instance.isSignIn;
		if (isLogin != cachedButtonGO.activeSelf)
		{
			cachedButtonGO.SetActive(isLogin);
		}
	}

	void OpenAchievements()
	{
		SocialHelper.instance.ShowAchievementsUI();
	}
}
