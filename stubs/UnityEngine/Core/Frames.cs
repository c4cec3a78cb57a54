// The frame driver of the engine stand-in: the start and the tests call it to run frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Frames
    {
        // Seconds that one frame advances the clock (before Time.timeScale).
        public static float FrameTime = 1f / 30f;

        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> nextFrame = new List<Action>();

        class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at;
            internal float repeat;
        }

        // Whether anything is still waiting: a Start, a coroutine, an Invoke, a destroy or a scene load.
        public static bool Pending => starts.Count > 0 || coroutines.Count > 0 || invokes.Count > 0 || destroys.Count > 0 || nextFrame.Count > 0;

        // Runs frames until nothing is pending or the limit is reached; returns how many ran.
        public static int RunUntilIdle(int limit)
        {
            int n = 0;
            while (n < limit && Pending)
            {
                Step();
                n++;
            }
            return n;
        }

        public static void Run(int count)
        {
            for (int i = 0; i < count; i++)
                Step();
        }

        // Runs frames until the given seconds of game time have passed.
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
                Step();
        }

        // Runs an action at the start of the next frame (the scene manager loads scenes this way).
        internal static void AtNextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        public static void Step()
        {
            Time.frameCount++;
            // Every frame lasts exactly FrameTime here, while Unity measures deltaTime from the
            // real time that passed and caps it at Time.maximumDeltaTime.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            // This advances by the fixed frame time in this stub, unlike Unity, where
            // realtimeSinceStartup follows the wall clock.
            Time.realtimeSinceStartup += FrameTime;
            Time.time += Time.deltaTime;

            foreach (Action a in nextFrame.ToArray())
            {
                nextFrame.Remove(a);
                a();
            }
            RunStarts();
            if (Time.timeScale > 0f)
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Broadcast("FixedUpdate");
                    Time.inFixedStep = false;
                    Resume(c => c.waitingOn is WaitForFixedUpdate);
                }
            Broadcast("Update");
            Resume(c => c.waitingOn is not WaitForFixedUpdate && c.waitingOn is not WaitForEndOfFrame && Ready(c));
            RunInvokes();
            RunStarts();
            Broadcast("LateUpdate");
            Resume(c => c.waitingOn is WaitForEndOfFrame);
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.time)
                {
                    destroys.Remove(d);
                    Object.DestroyImmediate(d.obj);
                }
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                MonoBehaviour mb = starts[0];
                starts.RemoveAt(0);
                mb.startQueued = false;
                if (!mb || mb.startCalled || !mb.isActiveAndEnabled)
                    continue;
                mb.startCalled = true;
                Lifecycle.Call(mb, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.startCalled && mb.enabled && !mb.destroyed && Lifecycle.Has(mb, message))
                        Lifecycle.Call(mb, message);
            }
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            starts.Add(mb);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add((obj, Time.time + delay));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.yieldFrame >= Time.frameCount)
                return false;
            switch (c.waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= c.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && coroutines.Contains(c) && due(c))
                    Advance(c);
        }

        // Runs a coroutine to its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction ci && !ci.keepWaiting))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                    c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && (which == null || which(c)))
                    Finish(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i))
                    continue;
                if (i.repeat > 0f)
                    i.at += i.repeat;
                else
                    invokes.Remove(i);
                if (i.owner)
                    Lifecycle.Invoke(i.owner, i.method, null);
            }
        }
    }
}
