/*
 * Base component that fetches its own GameObject and Transform on first access and returns the
 * stored references afterwards; Unity's null check fetches again if the stored object was
 * destroyed.
 */
using UnityEngine;

/**
 * Common cacher for gameObject and transform
 */
public class MonoBehaviourCached : MonoBehaviour {
    private GameObject _cachedGO;
    private Transform _cachedTransform;

    public GameObject cachedGameObject {
        get {
            if (_cachedGO == null)
                _cachedGO = this.gameObject;
            return _cachedGO;
        }
    }

    public Transform cachedTransform {
        get {
            if (_cachedTransform == null)
                _cachedTransform = this.transform;
            return _cachedTransform;
        }
    }
}
