/*
 * Retry and Switch Account clicks invoke this screen's own static OnRetryClick and
 * OnSwitchUserClick actions when they are set; otherwise the clicks do nothing.
 */
using UnityEngine;
using System;

public class GSDisconnectScreen : IScreen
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
