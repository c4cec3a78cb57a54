/*
 * On start, loads the scene named in _nextScene through ActionButton.
 */
using UnityEngine;

public class StartScreenManager : MonoBehaviour
{
	[SerializeField]
	private string _nextScene;

	private void Start()
	{
		ActionButton.LoadScene(_nextScene, null, null);
	}
}
