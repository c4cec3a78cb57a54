/*
 * Acts as a named hub for input events: senders call OnPress, and handlers added per EventIds
 * receive each press in the order they were added. The latest pressure of each id is kept so that
 * RepeatActive can replay held inputs, and every event is then passed on to translateTo if one is
 * set. Add and Remove calls made while handlers run are queued and applied after dispatch, so the
 * handler list is not changed during iteration. Each instance registers under proxyName in a
 * static holder and in the dependency container as an EventsListener.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using dependency;

public class EventsProxy : EventsListener
{
    public delegate void OnPressDelegate(EventIds id, bool isDown, float pressure);

    public string proxyName = "player_input_events";

    bool iterating = false;

    /// <summary>
    /// Add (true) and Remove (false) requests deferred during dispatch, kept in call order.
    /// </summary>
    List<Tuple<bool, Tuple<EventIds, OnPressDelegate>>> queue = new List<Tuple<bool, Tuple<EventIds, OnPressDelegate>>>();

    public EventsProxy translateTo;

    Dictionary<EventIds, List<OnPressDelegate>> onPress = new Dictionary<EventIds, List<OnPressDelegate>>();
    Dictionary<EventIds, float> state = new Dictionary<EventIds, float>();

    public static SingletonesHolder<EventsProxy> holder = new SingletonesHolder<EventsProxy>();

    /// <summary>
    /// Passes the second split-screen player's name from the first instance's Awake to the instance
    /// it creates.
    /// </summary>
    private static string newInstName = null;

    void Awake()
    {
        if (newInstName != null) {
            proxyName = newInstName;
            newInstName = null;
        } else if (Settings.SplitScreen) {
            {
                // AddComponent runs the new proxy's Awake at once, which takes this name and
                // clears it, so only the first instance creates a second one.
                newInstName = Race.SplitPlayerNames[1];
                var go = new GameObject("EventsProxy2");
                var proxy = go.AddComponent<EventsProxy>();
                proxy.transform.parent = transform.parent;
            }
        }

        holder.Register(this, proxyName);
        this.RegisterDependency<EventsListener>(proxyName);
    }

    void OnDestroy()
    {
        holder.Unregister(this);
    }

    public void Add(EventIds id, OnPressDelegate handler)
    {
        if (iterating)
        {
            queue.Add(Tuple.Create(true, Tuple.Create(id, handler)));
        }
        else
        {
            List<OnPressDelegate> handlers;
            if (onPress.TryGetValue(id, out handlers))
            {
                handlers.Add(handler);
            }
            else
            {
                onPress[id] = new List<OnPressDelegate> { handler };
            }
        }
    }

    public void Remove(EventIds id, OnPressDelegate handler)
    {
        if (iterating)
        {
            queue.Add(Tuple.Create(false, Tuple.Create(id, handler)));
        }
        else
        {
            List<OnPressDelegate> handlers;
            if (onPress.TryGetValue(id, out handlers))
            {
                // Removes every copy of handler, since Add allows duplicates.
                handlers.RemoveAll(OPD => OPD == handler);
            }
        }
    }

    void processQueue()
    {
        // Cleared first so that the replayed Add and Remove calls apply directly instead of being
        // queued again.
        iterating = false;
        foreach (var action in queue)
        {
            if (action._1)
                Add(action._2._1, action._2._2);
            else
                Remove(action._2._1, action._2._2);
        }
        queue.Clear();
    }
	
	public override void OnPress (EventIds id, bool isDown, float pressure)
	{
        // A release stores 0, so RepeatActive only replays ids that are still held.
        state[id] = !isDown ? 0 : pressure;
		Process(id, isDown, pressure);
	}

    public void RepeatActive()
    {
        // Replays each held id as pressed with its last pressure; this reaches handlers and
        // translateTo but leaves state unchanged.
        foreach (var kv in state)
            if (Mathf.Abs(kv.Value) > Mathf.Epsilon)
                Process(kv.Key, true, kv.Value);
    }
	
    void Process(EventIds id, bool isDown, float pressure)
    {
        iterating = true;
        try
        {
            List<OnPressDelegate> handlers;
			if (onPress != null && onPress.TryGetValue(id, out handlers))
			{
				foreach (var handler in handlers)
                {
					handler(id, isDown, pressure);
                }
			}
        }
        catch (Exception e)
        {
            // The queued changes are applied even when a handler throws, before the exception
            // propagates.
            processQueue();

            throw e;
        }
        finally
        {
            processQueue();
        }

		// Forwarding happens after local handlers and their queued changes, and it is skipped if a
		// handler throws.
		if (translateTo != null)
			translateTo.OnPress(id, isDown, pressure);
    }
}
