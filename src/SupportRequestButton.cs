/*
 * Shows the pending support code and enables the request button only after a cooldown. The live
 * component registers itself in Instance, so SupportRequest can push new ServiceData through the
 * static OnServiceData, which does nothing when no button exists. A click sends a default support
 * request.
 */
using System;
using NetworkModel;
using UnityEngine;

public class SupportRequestButton : MonoBehaviour 
{
    [SerializeField]
    private UILabel supportCode;
    [SerializeField]
    private GameObject supportCodeRoot;
    [SerializeField]
    private UIButton request;

    [SerializeField]
    private int timeout_mins;

    void Awake()
    {
        Instance = this;
        request.onClick.Add(new EventDelegate(SupportRequest.OnSendRequestNoParams));
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static SupportRequestButton Instance { get; private set; }

    void OnEnable()
    {
        ServiceData sdata = Settings.Instance.profile.ServiceData;
        OnServiceData(sdata);
    }
    public static void OnServiceData(ServiceData sdata)
    {
        if (Instance)
        {
            Instance._OnServicerData(sdata);
        }
    }

    private void _OnServicerData(ServiceData sdata)
    {
        supportCodeRoot.SetActive(sdata.RequestId != null);

        // For example, with timeout_mins 30 and a request stamped 10 minutes ago, deltaMin is 10
        // and the button stays disabled until more than 30 minutes have passed.
        var deltaMin = UnbiasedTime.Instance.Now().Subtract(new DateTime(sdata.RequestTime)).TotalMinutes;

        // allow request
        request.enabled = deltaMin > timeout_mins;

        if (sdata.RequestId != null)
        {
            supportCode.text = sdata.RequestId;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
