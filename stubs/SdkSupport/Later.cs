// Support for the SDK stand-ins (not an SDK): runs their callbacks on a later frame, as the real SDKs answer asynchronously.
using System;
using System.Collections;
using UnityEngine;

namespace SdkSupport
{
    internal sealed class Later : MonoBehaviour
    {
        static Later runner;

        // Runs the action at the next frame, driven by the engine's frame loop.
        internal static void NextFrame(Action action)
        {
            Runner.StartCoroutine(Run(action));
        }

        static Later Runner
        {
            get
            {
                if (!runner)
                {
                    GameObject go = new GameObject("SDK stand-in callbacks");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    runner = go.AddComponent<Later>();
                }
                return runner;
            }
        }

        static IEnumerator Run(Action action)
        {
            yield return null;
            action();
        }
    }
}
