/*
 * Opens an external web page in the system browser when clicked.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour
{
	private void OnClick()
	{
		Application.OpenURL("https://moregames.example/");
	}
}
