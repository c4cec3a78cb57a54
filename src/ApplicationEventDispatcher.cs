using System.Collections;
using UnityEngine;

/// <summary>
/// Gives plain (non-component) classes a behaviour that outlives scene loads, to run their
/// coroutines on.
/// </summary>
public class ApplicationEventDispatcher
{
	/// <summary>
	/// The component the dispatcher runs on; ApplicationEventDispatcherBehaviour is the one added.
	/// </summary>
	public abstract class InternalDispatcherBehaviour : MonoBehaviour
	{
	}

	private readonly InternalDispatcherBehaviour behaviour;

	public ApplicationEventDispatcher()
	{
		var go = new GameObject("ApplicationEventDispatcher");
		Object.DontDestroyOnLoad(go);
		behaviour = go.AddComponent<ApplicationEventDispatcherBehaviour>();
	}

	public Coroutine StartCoroutine(IEnumerator routine)
	{
		return behaviour.StartCoroutine(routine);
	}
}
