/*
 * Lets code that is not a MonoBehaviour start and stop coroutines. The first call to either static
 * method creates a GameObject with an empty behaviour and keeps it across scene loads. Every
 * coroutine is then started and stopped on that behaviour.
 */
using UnityEngine;
using System.Collections;

public class CoroutineStarter
{
    private GameObject _gameObject;
    private CoroutineStarterBehaviour _behaviour;
    private static CoroutineStarter _instance;

    private class CoroutineStarterBehaviour : MonoBehaviour
    {
    }

    private CoroutineStarter()
    {
        _gameObject = new GameObject("CoroutineStarter");
        _behaviour = _gameObject.AddComponent<CoroutineStarterBehaviour>();

        Object.DontDestroyOnLoad(_gameObject);
    }

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        if (_instance == null)
            _instance = new CoroutineStarter();

        return _instance._behaviour.StartCoroutine(routine);
    }

    public static void StopCoroutine(Coroutine coroutine)
    {
        if (_instance == null)
            _instance = new CoroutineStarter();

        _instance._behaviour.StopCoroutine(coroutine);
    }
}
