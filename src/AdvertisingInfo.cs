/*
 * Counts purchases per id in the saved profile and sends the device's advertising id with that
 * data to a service over TCP until the service confirms it. UpdateInfo bumps a counter, clears the
 * registered flag, saves and calls CheckForSubmit, whose coroutine waits for a session, fetches
 * the id once, builds a request with an RSA-encrypted uid and hands OnAdInfoAnswer to the TCP
 * request. The AdIdRegistred flag in the profile is the shared state: each purchase clears it, and
 * only an answer echoing the current id sets it.
 */
using System.Collections;
using UnityEngine;

public class AdvertisingInfo
{
	/// <summary>
	/// Created on the first submit with the session's service address and port, then reused, so
	/// later address changes are not picked up.
	/// </summary>
	private static TcpRequest tcpRequest;

	static AdvertisingInfo()
	{
	}

	/// <summary>
	/// Asks the Android bridge class for the advertising id through a static Java call; any
	/// exception is logged and reported as null, which makes the caller skip this attempt.
	/// </summary>
	private static string GetUid()
	{
		string text;
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.selsario.unitybridge.ProxyActivity");
			text = androidJavaClass.CallStatic<string>("AdvertisingId", new object[0]);
		}
		catch (global::System.Exception exception)
		{
			Debug.LogException(exception);
			text = null;
		}
		return text;
	}

	/// <summary>
	/// purchaseId indexes a byte counter array that grows to fit and keeps old counts: with 2
	/// entries and purchaseId 4 the array becomes 5 long, entries 2 to 4 start at 0, and entry 4
	/// then becomes 1.
	/// </summary>
	public static void UpdateInfo(int purchaseId)
	{
		NetworkModel.AdInfo adInfo = Settings.Instance.profile.ServiceData.AdInfo;
		if (adInfo.Purchases == null)
		{
			adInfo.Purchases = new byte[purchaseId + 1];
			for (int i = 0; i < adInfo.Purchases.Length; i++)
			{
				adInfo.Purchases[i] = 0;
			}
		}
		else if (adInfo.Purchases.Length < purchaseId + 1)
		{
			byte[] purchases = adInfo.Purchases;
			adInfo.Purchases = new byte[purchaseId + 1];
			for (int i = 0; i < adInfo.Purchases.Length; i++)
			{
				adInfo.Purchases[i] = ((i < purchases.Length) ? purchases[i] : (byte)0);
			}
		}
		// Saturates at 255 instead of wrapping back to 0.
		adInfo.Purchases[purchaseId] = (byte)Mathf.Clamp(adInfo.Purchases[purchaseId] + 1, 0, 255);
		// Clearing the flag forces the new counts to be sent, since the submit coroutine stops
		// early while it is set.
		Settings.Instance.profile.ServiceData.AdIdRegistred = false;
		Settings.Instance.SaveProfile();
		CheckForSubmit();
	}

	public static void CheckForSubmit()
	{
		CoroutineStarter.StartCoroutine(_CheckForSubmit());
	}

	private static IEnumerator _CheckForSubmit()
	{
		// The service address comes from SessionInfo, so the coroutine polls each frame until it
		// exists.
		while (SessionInfo.SafeInstance == null)
		{
			yield return null;
		}
		NetworkModel.ServiceData service = Settings.Instance.profile.ServiceData;
		if (service.AdIdRegistred)
		{
			yield break;
		}
		// The id is fetched once and cached in the profile; on null nothing is stored, so a later
		// call tries again.
		if (service.AdInfo.Id == null)
		{
			service.AdInfo.Id = AdvertisingInfo.GetUid();
			if (service.AdInfo.Id == null)
			{
				yield break;
			}
		}
		if (tcpRequest == null)
		{
			tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
		}
		// The online uid is RSA-encrypted with the bundled public key before it goes out.
		byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
		com.selsario.services.MessageWrap request = new com.selsario.services.MessageWrap(sid, com.selsario.services.ServiceOpp.AdvertisingInfo);
		byte[] sinfo = Thrift.Transport.TMemoryBuffer.SerializeCompact(Settings.Instance.profile.ServiceData.AdInfo);
		request.RequestUid = service.AdInfo.Id;
		request.Profile = new com.selsario.services.UserProfile(sinfo);
		// Waits for an answer and closes the connection after the request.
		CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(request, true, false, OnAdInfoAnswer));
	}

	private static void OnAdInfoAnswer(byte[] data)
	{
		try
		{
			com.selsario.services.SupportRequestAnswer supportRequestAnswer = Thrift.Transport.TMemoryBuffer.DeSerializeCompact<com.selsario.services.SupportRequestAnswer>(data);
			NetworkModel.ServiceData serviceData = Settings.Instance.profile.ServiceData;
			// Only an answer echoing the current id marks it registered, so a reply for an id that
			// was since replaced leaves the flag clear; a malformed or null answer throws into the
			// catch and also leaves it clear.
			if (supportRequestAnswer.Uid == serviceData.AdInfo.Id)
			{
				serviceData.AdIdRegistred = true;
				Settings.Instance.SaveProfile();
			}
		}
		catch (global::System.Exception exception)
		{
			Debug.LogException(exception);
		}
	}
}
