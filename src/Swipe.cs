/*
 * Tracks up to MAX_TOUCHES touches as swipes, indexed by position in Input.touches, and reports
 * them to registered SwipeListener components. Each frame ProcessInput extends active swipes,
 * starts one on Began, offers it to every listener on Moved, and closes it on Ended or once its
 * touch is gone. A listener that returns true from SwipeUpdate marks the swipe as handled for
 * itself and gets no SwipeEnd for it.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

public struct SwipeInfo
{
	public bool active;
	public Vector2 start, end;
	public float duration;
	
	public void Start(Vector3 start)
	{
		active = true;
		duration = 0f;
		this.start = start;
	}
}

public class Swipe : MonoBehaviour
{
    const int MAX_TOUCHES = 16;

    List<ListenerInfo> listeners = new List<ListenerInfo>();
    SwipeInfo[] swipes = new SwipeInfo[MAX_TOUCHES + 1];

    void ProcessSwipe(int swipe)
    {
        foreach (var l in listeners)
            l.processed[swipe] |= l.listener.SwipeUpdate(swipes[swipe]);
    }

    void ResetSwipe(int swipeN)
    {
        var swipe = swipes[swipeN];
        foreach (var l in listeners)
        {
            // Only listeners that never handled this swipe get SwipeEnd; flags are then cleared
            // for the next touch in this slot.
            if (!l.processed[swipeN])
                l.listener.SwipeEnd(swipe);
            l.processed[swipeN] = false;
        }
        swipes[swipeN].active = false;
    }

    public void Add(SwipeListener listener)
    {
        listeners.Add( new ListenerInfo{ listener = listener, processed = new bool[MAX_TOUCHES + 1] } );
    }

    public void Remove(SwipeListener listener)
    {
        listeners.RemoveAll(li => li.listener == listener);
    }

    class ListenerInfo
    {
        public SwipeListener listener;
        public bool[] processed;
    }

	void Awake()
    {
		this.RegisterDependency (string.Empty);
	}

	void OnDestroy()
    {
		this.UnregisterDependency (string.Empty);
	}

    public int touchCount { get { return Input.touchCount; } }
    private Vector2 TouchPosition(int i) { return Input.touches[i].position; }
    private TouchPhase GetTouchPhase(int i) { return Input.touches[i].phase; }

    void Update() {
        ProcessInput();
    }

    public void ProcessInput()
    {
        int b = 0;
        for (; b < Mathf.Min(touchCount, MAX_TOUCHES); b++)
        {
            // End and duration update before the phase check, so a swipe started on Began first
            // moves on the next frame.
            if (swipes[b].active)
            {
                swipes[b].end = TouchPosition(b);
                swipes[b].duration += Time.deltaTime;
            }

            switch (GetTouchPhase(b))
            {
                case TouchPhase.Began:
                    // A Began in a slot that is still active closes the old swipe first.
                    if (swipes[b].active)
                        ResetSwipe(b);

                    swipes[b].Start(TouchPosition(b));
                    break;

                case TouchPhase.Moved:
                    ProcessSwipe(b);
                    break;

                case TouchPhase.Ended:
                    if (swipes[b].active)
                        ResetSwipe(b);
                    break;
            }
        }

        // b now equals the number of touches handled, so every active slot past it has lost its
        // touch and is closed; with 2 touches, active slots 2 to 15 are reset.
        for (; b < MAX_TOUCHES; b++)
        {
            if (swipes[b].active)
                ResetSwipe(b);
        }
    }
}
