// Stand-in for NGUI's EventDelegate: a callback given as a delegate or as a target and method name, and the list runner.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour target;
    string methodName;
    Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    // Calls back; a named method is looked up on the target, private ones included, as Unity's messages are.
    public bool Execute()
    {
        if (callback != null)
        {
            callback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName))
            return false;
        MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (m == null)
        {
            Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
            return false;
        }
        m.Invoke(target, null);
        return true;
    }

    // Runs once each delegate the list holds when it starts; one may change the list while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
                del.Execute();
        }
    }

    // Two delegates are equal when they call the same method on the same object, so Remove finds a fresh copy.
    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null)
            return false;
        if (callback != null || other.callback != null)
            return Equals(callback, other.callback);
        return ReferenceEquals(target, other.target) && methodName == other.methodName;
    }

    public override int GetHashCode()
    {
        return callback != null ? callback.GetHashCode() : (methodName ?? "").GetHashCode();
    }
}
