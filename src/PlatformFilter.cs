/*
 * Shows or hides its GameObject from platform flags each time it wakes or is enabled, or from the
 * "Execute" context menu.
 */
using UnityEngine;

public class PlatformFilter : MonoBehaviour
{
	public enum AndroidTvType
	{
		SameAsTvOS = 0,
		On = 1,
		Off = 2,
	}

	[SerializeField]
	private AndroidTvType AndroidTv;

	[SerializeField]
	private bool TvOS = true;

	[SerializeField]
	private Joystick.JoysticType tvOSType = Joystick.JoysticType.All;

	[SerializeField]
	private bool Android = true;

	[SerializeField]
	private bool iOS = true;

	private void Awake()
	{
		UpdateState();
	}

	[ContextMenu("Execute")]
	public void UpdateState()
	{
		if (Settings.TvVersion)
		{
			// In the TV version, SameAsTvOS with TvOS set shows the object only for Gamepad or
			// All; otherwise only AndroidTv On shows it.
			if (AndroidTv == AndroidTvType.SameAsTvOS && TvOS)
			{
				base.gameObject.SetActive(tvOSType == Joystick.JoysticType.Gamepad || tvOSType == Joystick.JoysticType.All);
			}
			else
			{
				base.gameObject.SetActive(AndroidTv == AndroidTvType.On);
			}
		}
		else
		{
			// Outside the TV version only the Android flag decides.
			base.gameObject.SetActive(Android);
		}
	}

	private void OnEnable()
	{
		UpdateState();
	}
}
