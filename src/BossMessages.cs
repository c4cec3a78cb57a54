/*
 * Shows shot-result messages from the player's BulletBar in two labels, with the newest in second
 * and the previous one in first. Start hooks OnShootUIEvent as the BulletBar's delegateUI. Each
 * message restarts the elapsed timer and the label animation. After timeout seconds, Update shows
 * the next queued message or clears the labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossMessages : MonoBehaviour
{
	private CarDragRace player;
	
	public UILabel first;
	public UILabel second;
	public AnimationClip anim;
	private float elapsed;
	
	private List<string> messages = new List<string>();

	private BulletBar bulletBar;
	
	private float timeout = 5;
	
	private string lastMessage = string.Empty;
	
	void Start ()
	{
		player = CarDragRace.holder.Resolve("player");
		bulletBar = player.GetController<BulletBar>();
		bulletBar.delegateUI = OnShootUIEvent;
		
		ShowMessage(string.Empty);
	}
	
	public void OnShootUIEvent(BulletBar.ShootType shoot)
	{
		switch (shoot)
		{
			case BulletBar.ShootType.Miss:
				ShowMessage("Miss");
			break;
			case BulletBar.ShootType.Good:
				ShowMessage("Good shot");
			break;
			case BulletBar.ShootType.Perfect:
				ShowMessage("Perfect shot");
			break;
			case BulletBar.ShootType.EagleEye:
				ShowMessage("Eagle Eye!!!");
			break;
		}
	}
	
	public void ShowMessage(string message)
	{
		elapsed = 0;
		// The previous message moves to the first label, and an empty string hides its label.
		first.gameObject.SetActive(lastMessage != string.Empty);
		first.text = lastMessage;
		second.gameObject.SetActive(message != string.Empty);
		second.text = message;
		
		GetComponent<Animation>().Play(anim.name, PlayMode.StopAll);
		lastMessage = message;
	}
	
	void Update ()
	{
		elapsed += Time.deltaTime;
		if (elapsed >= timeout)
		{
			// Clearing lastMessage first makes the following ShowMessage hide the first label.
			lastMessage = string.Empty;
			if (messages.Count > 0)
			{
				ShowMessage(messages[0]);
				messages.RemoveAt(0);
				elapsed = 0;
			}
			else
			{
				ShowMessage(string.Empty);
			}
		}
	}
}
