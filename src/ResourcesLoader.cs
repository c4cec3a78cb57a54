/*
 * Wraps Unity's Resources API so callers get textures whether they are stored plainly or as
 * CompressedTexture assets. Loads try the requested type first, fall back to CompressedTexture
 * when a Texture was asked for, and unwrap it to its texture. Unloading lets CompressedTexture
 * release a texture before falling back to Resources.UnloadAsset.
 */
using System;
using UnityEngine;

public class ResourcesLoader {
	
	public static readonly string ResourcesBundleName = "resources_bundle";
    public static readonly string ScenesBundleName = "scenes_bundle";

	
	static ResourcesLoader _instance;
	ResourcesLoader() {}
	
	public static ResourcesLoader instance {
		get {
		    if (_instance == null) {
		        _instance = new ResourcesLoader();
		    }

		    return _instance;
		}
	}

    // generic Load wrapper to simplify work with textures
	public static T Load<T>(string path) where T: UnityEngine.Object {
	    return Load(path, typeof(T)) as T;
	}

    public static UnityEngine.Object Load(string path, Type type) {
        var result = LoadWrapper(path, type);

        // Only an exact Texture request gets this second try; asking for Texture2D does not fall
        // back.
        if (result == null && type == typeof(Texture)) {
            result = LoadWrapper(path, typeof(CompressedTexture));
        }

        if (result != null && result is CompressedTexture) {
            return (result as CompressedTexture).texture;
        }

        return result;
	}

    public static UnityEngine.Object Load(string path) {
        var result = LoadWrapper(path);

        // The untyped load has no fallback; it only unwraps a CompressedTexture to its texture.
        if (result as CompressedTexture != null){
            return (result as CompressedTexture).texture;
        }
        
        return result;
    }
	
	public static ResourcesLoaderRequest LoadAsync(string path) {
	    return LoadAsyncImplDefault(path);
	}
	
	public static void UnloadAsset(UnityEngine.Object asset) {
        // When the asset is a Texture and CompressedTexture.Unload returns true,
        // Resources.UnloadAsset is skipped; in every other case it runs.
        if (!(asset is Texture && CompressedTexture.Unload(asset as Texture))) {
            Resources.UnloadAsset(asset);
        }
	}

    // implementation
    static UnityEngine.Object LoadWrapper(string path, Type type) {
	    return LoadImplDefault(path, type);
	}

    static UnityEngine.Object LoadWrapper(string path){
        return LoadImplDefault(path, null);
    }

    static UnityEngine.Object LoadImplDefault(string path, Type type = null) {
		if (type == null){
			return Resources.Load(path);
		} else {
			return Resources.Load(path, type);
		}
	}

    static ResourcesLoaderRequest LoadAsyncImplDefault(string path){
        var request = Resources.LoadAsync(path);
        // Returns null when Unity gives no request, so callers must check the result.
        if (request != null){
			return new ResourcesLoaderRequest(request);
        }
        
        return null;
    }



	/// <summary>
	/// These do nothing; the status members always report loading as finished with progress 1 and
	/// no error.
	/// </summary>
	public void StartLoadingResourcesBundle() {}
	public void FinishLoadingResourcesBundle() {}
	
	public bool IsLoadingFinished { get { return true; } }
	public float LoadingProgress { get { return 1.0f; } }
	public string ErrorString { get { return null; } }
	
}
