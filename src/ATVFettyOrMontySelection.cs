/*
 * Shows the selected ATV player type on an Animator, either on button clicks or once at Start from
 * ATVPlayer.current when that is not None.
 */
using UnityEngine;



public class ATVFettyOrMontySelection : MonoBehaviour 
{
	[SerializeField]
	SelectionType type;
	[SerializeField]
	Animator animator;
	
	[SerializeField]
	UIButton fettyButton;
	[SerializeField]
	UIButton montyButton;

	void Start() 
	{
		if(type == SelectionType.OnClick)
		{
			fettyButton.AddOnClick(new EventDelegate(() => {
				OnClickBy(ATVPlayerType.FettyWap);
			}));
			montyButton.AddOnClick(new EventDelegate(() => {
				OnClickBy(ATVPlayerType.Monty);
			}));
		}
		else if(ATVPlayer.current != ATVPlayerType.None)
		{
			OnClickBy(ATVPlayer.current);
		}
	}

	void OnClickBy(ATVPlayerType type)
	{
		// Clearing both triggers first keeps a trigger left unconsumed by an earlier pick from
		// firing after the new one.
		animator.ResetTrigger(ATVPlayer.GetPlayerTypeName(ATVPlayerType.FettyWap));
		animator.ResetTrigger(ATVPlayer.GetPlayerTypeName(ATVPlayerType.Monty));
		animator.SetTrigger(ATVPlayer.GetPlayerTypeName(type));
	}

	public enum SelectionType
	{
		OnStart,
		OnClick
	}
}
