/*
 * Three-state popup for earning a unit of gas by watching a rewarded video; setting state shows
 * only the matching group and button. Watching blocks input and shows a spinner until
 * RewardedVideoManager reports back. On success it adds one gas unit, holds input for 0.3 s of
 * unscaled time and pops the popup; on failure it switches to the Failed state. The desk's gas
 * button is disabled while this popup is active.
 */
using System.Collections;
using UnityEngine;

public class GetFreeGasPopup : IScreen
{
    State _state;
    /// <summary>
    /// The setter repaints at once, so Show can change the state of an already pushed popup.
    /// </summary>
    public State state
    {
        get { return _state; }
        set
        {
            _state = value;
            Repaint();
        }
    }


    public enum State
    {
        Watch,
        Get,
        Failed
    }

    public GameObject watchGroup;
    public UIButton watchButton;

    public GameObject getGroup;
    public UIButton getButton;

    public GameObject failedGroup;
    public UIButton failedButton;

	public GameObject processingObject;

    void Awake()
    {
        watchButton.onClick.Add(new EventDelegate(WatchAd));
        getButton.onClick.Add(new EventDelegate(GetGas));
        failedButton.onClick.Add(new EventDelegate(Back));
    }

    void OnEnable()
    {
        Repaint();
		if (processingObject)
		{
			processingObject.SetActive(false);
		}
    }

    void Repaint()
    {
        watchGroup.gameObject.SetActive(state == State.Watch);
        watchButton.gameObject.SetActive(state == State.Watch);

        getGroup.gameObject.SetActive(state == State.Get);
        getButton.gameObject.SetActive(state == State.Get);

        failedGroup.gameObject.SetActive(state == State.Failed);
        failedButton.gameObject.SetActive(state == State.Failed);
    }

    void WatchAd()
    {
		input.inputAccept = false;
		if (processingObject)
		{
			processingObject.SetActive(true);
		}
		System.Action<bool> callback = result =>
        {
			input.inputAccept = true;
			if (processingObject)
			{
				processingObject.SetActive(false);
			}
            // The result is handled in a coroutine started on this popup, after input and the
            // spinner are restored.
            StartCoroutine(WaitAndCheckResult(result));
        };
        RewardedVideoManager.Show(callback, true);
    }

    IEnumerator WaitAndCheckResult(bool result)
    {
        GameEvents.Push(GameEvents.Event.UnityVideoAds, new string[] { "Rusult", result.ToString() });
        if (result)
        {
            InfoCarData.instance.gasData.AddOne();
            input.inputAccept = false;
            float timer = 0.3f;
            // Unscaled time keeps the delay running when the time scale is zero or changed.
            while (timer > 0)
            {
                timer -= Time.unscaledDeltaTime;
                yield return null;
            }
            input.inputAccept = true;
            PopMe();
        }
        else
        {
            state = State.Failed;
        }
    }

    void GetGas()
    {
        ScreenController.instance.PopScreen(1);
    }

    void Back()
    {
        ScreenController.instance.PopScreen(1);
    }

    public static void Show(State st)
    {
        GetFreeGasPopup gp = ScreenController.instance.PushScreen<GetFreeGasPopup>();
        gp.state = st;
    }
	
	public override void Activate()
	{
		base.Activate();
		CarInfoDesk.Instance.EnableGasButton(false);
	}
	
	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		CarInfoDesk.Instance.EnableGasButton(true);
	}
}
