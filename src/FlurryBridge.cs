/*
 * Forwards analytics events to an Android Java proxy class, tagging each one with a group
 * parameter. While Settings.Instance.SaveDelayed is set, events are held in a list and later
 * replayed through EmitDelayed. The first instance to wake becomes the static instance, is kept
 * across scene loads, and sets the device id on the Java agent class.
 */
using UnityEngine;
using System.Collections.Generic;
using Analytics;

public class FlurryBridge : MonoBehaviour {
	private static FlurryBridge _instance;

	public static FlurryBridge Instance{
		get{ return _instance; }
	}

	private AndroidJavaClass flurryAgentClass;
	private AndroidJavaClass flurrySelsarioProxyClass;

	List<Tuple<string, string[]>> delayed = new List<Tuple<string, string[]>>();

    string[] emptyList = new string[0];

	private void Awake(){
		// A later copy only disables itself, leaving the first instance in place.
		if(_instance){
			enabled = false;
			return;
		}
		_instance = this;
		DontDestroyOnLoad(_instance);
		lock(this){
			//flurryAgent as AndroiJavaClass with Static method
			flurryAgentClass = new AndroidJavaClass("com.flurry.android.FlurryAgent");
			flurryAgentClass.CallStatic("setUserId", Settings.DeviceId);
			//flurrySelsario contains a jar that's made to use some Android Services
			flurrySelsarioProxyClass = new AndroidJavaClass("com.selsario.flurry.Proxy");
		}
	}
    public void LogEvent(string eventId)
    {
        if (Settings.Instance.SaveDelayed)
        {
            // A null array marks an event logged with no parameters, so EmitDelayed replays it
            // through this overload.
            delayed.Add(Tuple.Create(eventId, (string[])null));
            return;
        }
        LogEvent(eventId, emptyList);
    }
	public void LogEvent(string eventId, params string[] eventParams_in){
		if(Settings.Instance.SaveDelayed){
			delayed.Add(Tuple.Create(eventId, eventParams_in));
			return;
		}

        // Two slots are prepended, so inputs a and b become Group, the group string, a, b.
        var eventParams = new string[eventParams_in.Length + 2];
        eventParams[0] = "Group";
        eventParams[1] = Settings.Instance.groupStr;
        for(int i=0; i<eventParams_in.Length; i++)
            eventParams[i+2] = eventParams_in[i];

		lock(this){
            // Failures in the Java call are logged here and not rethrown to the caller.
            try {
                //looks like if your call Jar class when it was never called before. It FAILS MISERABLY!
                if(flurrySelsarioProxyClass == null){
                    flurrySelsarioProxyClass = new AndroidJavaClass("com.selsario.flurry.Proxy");
                }
				
				var flurryInstanceObj = flurrySelsarioProxyClass.CallStatic<AndroidJavaObject>("LogEvent", eventId, eventParams);
            } catch (System.Exception ex) {
                Debug.LogException (ex);
            }
		}
        
        
	}

	public void EmitDelayed(){
		if(Settings.Instance.SaveDelayed){
			return;
		}
        // Replay runs with SaveDelayed off, so each LogEvent sends at once instead of queuing
        // again.
        for (var i = 0; i < delayed.Count; ++i){
            if (delayed[i]._2 == null)
                LogEvent(delayed[i]._1);
            else
                LogEvent(delayed[i]._1, delayed[i]._2);
            }
		delayed.Clear();
	}
}
