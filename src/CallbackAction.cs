using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named actions that scripts register and a trigger runs by name.
/// </summary>
public class CallbackAction : MonoBehaviour
{
    Dictionary<string, Action> actions = new Dictionary<string, Action>();

    public void Add(string name, Action action)
    {
        actions[name] = action;
    }

    /// <summary>
    /// Runs the action registered under name, if any.
    /// </summary>
    public void Run(string name)
    {
        Action action;
        if (actions.TryGetValue(name, out action))
            action();
    }
}
