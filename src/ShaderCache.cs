using UnityEngine;

/// <summary>
/// This script should be put on the very first scene that will
/// be shown to the player. All shaders will be precompiled on
/// Awake stage, so it might take some time to load all shaders.
/// </summary>
public class ShaderCache : MonoBehaviour {
    [SerializeField]
    Shader[] _shaders;

    static Material[] _materials;
    
	/// <summary>
	/// A static material array marks that warmup already ran, so later copies of this object in
	/// reloaded scenes skip it.
	/// </summary>
	private void Awake() {
        if (_materials != null) {
            return;
        }

        // Kept alive across scene loads so the warmed-up materials stay referenced.
        DontDestroyOnLoad(gameObject);
        QualityManager.Init();

        // On PowerVR the handheld shader cache is cleared before warmup.
        if (GpuInfo.instance.family == GpuFamily.POWERVR) {
            Handheld.ClearShaderCache();
        }

        float startTime = Time.realtimeSinceStartup;
        WarmupAllShaders();
        float endTime = Time.realtimeSinceStartup;

        Debug.Log("Shaders precompiled in ("+_shaders.Length+"): " + (endTime - startTime) * 1000.0f + " ms");
    }

    private void WarmupAllShaders() {
        _materials = new Material[_shaders.Length];

        // A degenerate triangle is drawn so each shader pass gets compiled without producing
        // visible pixels.
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero };
        mesh.SetTriangles(new int[] { 0, 1, 2 }, 0 );

        RenderTexture rt = new RenderTexture(4, 4, 0, RenderTextureFormat.ARGB32);

        // Draws go into a tiny offscreen target, and the active target is reset to null
        // afterwards.
        FullScreenRenderer.setRT(rt);
        for (int i = 0; i < _shaders.Length; i++) {
            if (Debug.isDebugBuild) {
                Debug.Log("Warmup shader: " + _shaders[i].name);
            }
            _materials[i] = new Material(_shaders[i]);
            _materials[i].SetPass(0);
            Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
        }

        FullScreenRenderer.setRT(null);
        DestroyImmediate(rt);
        DestroyImmediate(mesh);
    }
}
