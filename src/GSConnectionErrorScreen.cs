/*
 * Forwards the Retry and Switch Account button clicks to the static OnRetryClick and
 * OnSwitchUserClick actions, which other code sets; while an action is unset its click does
 * nothing.
 */
using UnityEngine;
using System;

public class GSConnectionErrorScreen : IScreen
{
    [SerializeField]
    UIButton buttonRetry;

    [SerializeField]
    UIButton buttonSwitchAccount;

    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;

    void Start()
    {
        buttonRetry.AddOnClick(new EventDelegate(ButtonRetryClick));
        buttonSwitchAccount.AddOnClick(new EventDelegate(ButtonSwitchAccountClick));
    }

    void ButtonSwitchAccountClick()
    {
        if (OnSwitchUserClick != null)
        {
            OnSwitchUserClick.Invoke();
        }
    }

    void ButtonRetryClick()
    {
        if (OnRetryClick != null)
        {
            OnRetryClick.Invoke();
        }
    }
}
