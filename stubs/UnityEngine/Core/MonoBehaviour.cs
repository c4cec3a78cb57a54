// Stand-in for Unity's MonoBehaviour: lifecycle calls found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool startCalled;
        internal bool startQueued;

        internal override Component ComponentCopy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.ComponentCopy();
            copy.awoken = copy.startCalled = copy.startQueued = false;
            return copy;
        }

        // The GameObject became active (or this was added to an active one).
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Lifecycle.Call(this, "Awake");
                if (destroyed || !gameObject.activeInHierarchy)
                    return;
            }
            if (enabled)
                EnabledChanged(true);
        }

        internal void Deactivate()
        {
            if (enabled && awoken)
                Lifecycle.Call(this, "OnDisable");
            Frames.StopCoroutines(this, null);
            Frames.CancelInvokes(this, null);
        }

        internal void EnabledChanged(bool on)
        {
            if (on)
            {
                Lifecycle.Call(this, "OnEnable");
                if (!startCalled && !startQueued)
                {
                    startQueued = true;
                    Frames.QueueStart(this);
                }
            }
            else
                Lifecycle.Call(this, "OnDisable");
        }

        internal override void Teardown()
        {
            if (awoken)
                Lifecycle.Call(this, "OnDestroy");
            Frames.StopCoroutines(this, null);
            Frames.CancelInvokes(this, null);
            base.Teardown();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Frames.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Lifecycle.Invoke(this, methodName, value) as IEnumerator;
            if (routine == null)
                return null;
            return Frames.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Frames.StopCoroutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Frames.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Frames.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Frames.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Frames.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Frames.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Frames.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Frames.CancelInvokes(this, methodName);
        }
    }
}
