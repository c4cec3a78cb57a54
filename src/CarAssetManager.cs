/*
 * Loads car assets from asset bundles through the injected bundle manager and hands them out
 * through callbacks. PreloadAssets has to finish first. It loads the shared bundle, instantiates
 * the shader and paint libraries from it, then loads the brand logos, and after that the queued
 * callbacks run. Each car prefab comes from two bundles that load in parallel, and the most
 * recently delivered prefab is cached.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using dependency;
using dr3d.model;

public class CarAssetManager : DependencyTarget{
	[Dependency]
	public BundleManager bundleManager;
	
	[Dependency]
	protected ApplicationEventDispatcher applicationEventDispatcher;
	
	[Dependency(NotRequired=true)]
	protected ShaderLibrary shaderLibrary;
	
	/// <summary>
	/// Static, so all instances share it; LoadSharedAssets sets it and UnloadSharedAssets clears
	/// it.
	/// </summary>
	protected static CarPaintMaterialLibrary carPaintMaterialLibrary;
	
	/// <summary>
	/// Keyed by texture name and filled once per preload.
	/// </summary>
	private Dictionary<string, Texture2D> brandLogos = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// Holds the last prefab delivered by LoadPrefab, which is reused when the same type and name
	/// are requested again.
	/// </summary>
	private UnityEngine.Object lastCarPrefab;
	
	/// <summary>
	/// Instantiates a copy of the loaded asset, and the `as` cast gives null when that copy is not
	/// of type T.
	/// </summary>
	private static T LoadAndInstantiate<T>(AssetBundle bundle, string assetName) where T : class{
		return UnityEngine.Object.Instantiate(bundle.Load(assetName, typeof(T))) as T;
	}
	
	protected static bool preloaded;
	
	public virtual void PreloadAssets(System.Action callback){
		// The flag is static and set before the load finishes, so a second call while loading
		// skips the load and is called back once that load finishes.
		if(!preloaded){
			preloaded = true;
			pendingPreloadCallbacks = new List<System.Action>();
			pendingPreloadCallbacks.Add(callback);
			bundleManager.LoadBundle("CarsSharedAssetBundle", (bundle)=>{LoadSharedAssets(bundle, RunPendingPreloadCallbacks);});
		} else if(pendingPreloadCallbacks != null){
			pendingPreloadCallbacks.Add(callback);
		} else {
			callback();
		}
	}
	
	/// <summary>
	/// Non-null only from the start of a preload until its callbacks run.
	/// </summary>
	private static List<System.Action> pendingPreloadCallbacks;
	
	private void RunPendingPreloadCallbacks(){
		var callbacks = pendingPreloadCallbacks;
		// The list is cleared before running so that later PreloadAssets calls, which see
		// preloaded set and no list, call back at once.
		pendingPreloadCallbacks = null;
		if(callbacks == null)
			return;
		for(var i = 0; i < callbacks.Count; i++)
			callbacks[i]();
	}
	
	private static AssetBundle sharedBundle;
	
	protected virtual void LoadSharedAssets(AssetBundle bundle, System.Action callback){
		sharedBundle = bundle;
		shaderLibrary = LoadAndInstantiate<ShaderLibrary>(bundle, "shaderLibrary");
		carPaintMaterialLibrary = LoadAndInstantiate<CarPaintMaterialLibrary>(bundle, "CarPaintMaterialLibrary");
		// The caller's callback runs only after the brands bundle has also loaded.
		PreloadBrandLogos(callback);
	}
	
	public virtual void UnloadSharedAssets() {
		// Resetting the static flag makes the next PreloadAssets load everything again.
		preloaded = false;
		shaderLibrary = null;
		carPaintMaterialLibrary = null;
		brandLogos.Clear();
		lastCarPrefab = null;
		
		if(sharedBundle != null) {
			// Unload(true) also destroys the objects loaded from the shared bundle.
			sharedBundle.Unload(true);
		}
	}
	
	private void PreloadBrandLogos(System.Action callback){
		bundleManager.LoadBundle("Brands", delegate (AssetBundle bundle) {
			var logos = bundle.LoadAll(typeof(Texture2D));
			// Unload(false) frees the bundle but keeps the textures already loaded, and a later
			// texture with the same name replaces an earlier one.
			bundle.Unload(false);
			for(var i = 0; i < logos.Length; i++)
				brandLogos[logos[i].name] = logos[i] as Texture2D;
			callback();
		});
	}
	
	public virtual void LoadGarageCarPrefab(string name, System.Action<CarGarage> callback){
		LoadPrefab<CarGarage>(name, "-garage", callback);
	}
	
	public virtual void LoadRaceCarPrefab(string name, System.Action<CarDragRace> callback){
		LoadPrefab<CarDragRace>(name, "-race", callback);
	}
	
	private void LoadPrefab<T>(string name, string bundleSuffix, System.Action<T> callback) where T : UnityEngine.Component{
		// A cache hit needs both the same component type and the same name, so asking for the
		// garage and race prefabs of one car in turn loads again each time.
		if(lastCarPrefab != null && lastCarPrefab.GetType() == typeof(T) && lastCarPrefab.name == name){
			callback(lastCarPrefab as T);
			return;
		}
		// These locals shadow the static sharedBundle. Each load callback fills one, and onLoaded
		// starts the coroutine only once both are set, from whichever load finishes second.
		AssetBundle sharedBundle = null;
		AssetBundle bundle = null;
		System.Action onLoaded = delegate {
			if(bundle != null && sharedBundle != null)
				applicationEventDispatcher.StartCoroutine(LoadAssetFromBundle<T>(sharedBundle, bundle, name, (prefab)=>{
					lastCarPrefab = prefab;
					callback(prefab);
				}));
		};
		bundleManager.LoadBundle(name + "-shared", (b)=>{sharedBundle = b; onLoaded();});
		bundleManager.LoadBundle(name + bundleSuffix, (b)=>{bundle = b; onLoaded();});
	}
	
	protected virtual IEnumerator LoadAssetFromBundle<T>(AssetBundle sharedBundle, AssetBundle bundle, string name, System.Action<T> callback) where T : UnityEngine.Component{
		var request = bundle.LoadAsync(name, typeof(T));
		yield return request;
		var asset = request.asset;
		// A missing asset throws inside the coroutine, so the callback never runs.
		if(asset == null){
			throw new Exception("Asset " + name + " (" + typeof(T) + ") not found in bundle " + bundle + ", probably component " + typeof(T) + " reference is lost on car game object");
		}
		// Both per-car bundles are unloaded without destroying the loaded prefab.
		bundle.Unload(false);
		sharedBundle.Unload(false);
		callback((T)asset);
	}
	
	public virtual Texture2D GetBrandLogo(string brandName){
		// Spaces are removed before lookup, so "Big Car" looks up "BigCar", and an unknown name
		// gives null.
		brandName = brandName.Replace(" ", string.Empty);
		return !brandLogos.ContainsKey(brandName) ? null : brandLogos[brandName];
	}
	
	/// <summary>
	/// Thumbnails are loaded fresh on every call and are not cached.
	/// </summary>
	public virtual void LoadCarThumbnails(System.Action<Dictionary<string, Texture2D>> callback){
		bundleManager.LoadBundle("CarThumbnails", delegate (AssetBundle bundle) {
			var thumbnails = bundle.LoadAll(typeof(Texture2D));
			bundle.Unload(false);
			var result = new Dictionary<string, Texture2D>();
			for(var i = 0; i < thumbnails.Length; i++)
				result[thumbnails[i].name] = thumbnails[i] as Texture2D;
			callback(result);
		});
	}
	
	public Material CreateMaterial(string shaderName){
		// Needs a shader library, either injected or set by LoadSharedAssets, and an unknown
		// shader name gives null.
		var shader = shaderLibrary.FindShader(shaderName);
		return shader != null ? new Material(shader) : null;
	}
	
	public Material CreateMaterial(PaintFinishType? materialType, Color color){
		return carPaintMaterialLibrary.createMaterial(materialType, color);
	}
	
	public virtual RimStaticData LoadRim(string id){
		// Reads from the static shared bundle, so a preload must have completed.
		return sharedBundle.Load(id, typeof(RimStaticData)) as RimStaticData;
	}

}
