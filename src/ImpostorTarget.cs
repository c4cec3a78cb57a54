/*
 * Serializable pair of a scene GameObject and a flag that defaults to true. The impostor manager
 * gathers the renderers under GameObject and skips targets where it is unset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ImpostorTarget {
    public bool RenderToAtlas {
        get {
            return _renderToAtlas;
        }
        set {
            _renderToAtlas = value;
        }
    }
    public GameObject GameObject {
        get {
            return _gameObject;
        }
        set {
            _gameObject = value;
        }
    }

    public GameObject _gameObject;
    public bool _renderToAtlas = true;
}
