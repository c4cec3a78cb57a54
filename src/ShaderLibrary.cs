/*
 * On Awake, compiles every assigned shader by drawing a zero-area triangle with each one into a
 * tiny offscreen texture, keeps the materials, and logs the time taken. FindShader builds a name
 * index on its first call, stripping the ShaderLibrary/ prefix, and then looks shaders up by that
 * short name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script should be put on the main scene that will
/// be shown to the player. All library shaders will be precompiled 
/// on Awake stage, so it might take some time to load all shaders.
/// </summary>
public class ShaderLibrary : MonoBehaviour {
    [SerializeField]
    Shader[] _shaders;

    Material[] _dummyMaterials;
    Dictionary<string, Shader> _dictionary;

	private void Awake() {
        float startTime = Time.realtimeSinceStartup;
        WarmupAllShaders();
        float endTime = Time.realtimeSinceStartup;

        Debug.Log("All shaders are preloaded (" + _shaders.Length + "): " + (endTime - startTime) * 1000.0f + " ms");
    }

    private void WarmupAllShaders() {
        _dummyMaterials = new Material[_shaders.Length];

        // All three vertices sit at the origin, so each draw covers no pixels but still runs the
        // shader's first pass.
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero };
        mesh.SetTriangles(new int[] { 0, 1, 2 }, 0);

        RenderTexture rt = new RenderTexture(4, 4, 0, RenderTextureFormat.ARGB32);

        FullScreenRenderer.setRT(rt);
        for (int i = 0; i < _shaders.Length; i++) {
            _dummyMaterials[i] = new Material(_shaders[i]);
            _dummyMaterials[i].SetPass(0);
            Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
        }

        // Restores the default target before the temporary texture and mesh are destroyed.
        FullScreenRenderer.setRT(null);
        DestroyImmediate(rt);
        DestroyImmediate(mesh);
    }

    public Shader FindShader(string name) {
        if (_dictionary == null) {
            _dictionary = new Dictionary<string, Shader>();
            foreach (var shader in _shaders) {
                string key = shader.name.Replace("ShaderLibrary/", string.Empty);
                // A duplicate short name throws; the exception is logged and the first shader with
                // that name is kept.
                try {
                    _dictionary.Add(key, shader);
                } catch (System.Exception ex) {
                    Debug.Log(ex.ToString() + " Shader name " + key);
                }
            }
        }
        
        Shader result = null;
        _dictionary.TryGetValue(name, out result);
        return result;
    }
}
