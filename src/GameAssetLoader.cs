/*
 * Caches Unity objects loaded through ResourcesLoader by path, behind a singleton component that
 * is created on first access if none exists. Load checks the dictionary before calling
 * ResourcesLoader.Load and stores whatever comes back, so later calls for a path return the same
 * object, even a null one. The car helpers only add a folder prefix before delegating to Load or
 * LoadAsync. CarXInfo keeps its turbo flags in a static dictionary, which OnDestroy does not
 * clear, while the per-instance object cache is emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CarX;
using UnityEngine;

public class GameAssetLoader : MonoBehaviour
{
	static GameAssetLoader instance;
	readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();

	public static GameAssetLoader Instance
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed loader as null, so a fresh
			// hidden GameObject is created in that case too.
			if (instance == null)
				instance = new GameObject("__GameAssetLoader").AddComponent<GameAssetLoader>();
			return instance;
		}
	}

	public struct CarXLoadedInfo
	{
		public bool isTC;
	}

	static private Dictionary<string, CarXLoadedInfo> loadedCarxInfo = new Dictionary<string, CarXLoadedInfo>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Debug.LogError("GameAssetLoader Instance already created");
			gameObject.SetActive(false);
		}
		instance = this;
	}

	void OnDestroy()
	{
		loaded.Clear();
		instance = null;
	}

	public UnityEngine.Object Load(string path)
	{
		UnityEngine.Object res;
		if (!loaded.TryGetValue(path, out res))
		{
			res = ResourcesLoader.Load(path);
			loaded[path] = res;
		}

		return res;
	}

	public UnityEngine.Object LoadCar(string carName)
	{
		return Race.IsTestRace() ? Load("CarDragLite/" + carName) : Load("CarDragRace/" + carName);
	}

	public UnityEngine.Object LoadCarX(string carName)
	{
		return Load("CarX/" + carName);
	}

	public CarXLoadedInfo CarXInfo(string name)
	{
		CarXLoadedInfo res;
		if (!loadedCarxInfo.TryGetValue(name, out res))
		{
			// A prefab that is not a GameObject, or that has no Car component, ends in a
			// NullReferenceException here, and nothing is cached for that name.
			var car = (LoadCarX(name) as GameObject).GetComponent<Car>();
			res = new CarXLoadedInfo() { isTC = car.engineTurboCharged };

			loadedCarxInfo[name] = res;
		}
		return res;
	}

	public IEnumerator LoadAsync(string path, Action<UnityEngine.Object> callback)
	{
		UnityEngine.Object res;
		// Only synchronous Load fills the cache, so this shortcut applies just to paths that were
		// already loaded that way.
		if (loaded.TryGetValue(path, out res))
		{
			callback(res);
			yield break;
		}

		ResourcesLoaderRequest request = ResourcesLoader.LoadAsync(path);
		yield return request.request;
		// The asynchronously loaded asset goes to the callback without being stored in loaded, so
		// the next request loads it again.
		callback(request.asset);
	}

	public IEnumerator LoadCarAsync(string carName, Action<UnityEngine.Object> callback)
	{
		yield return StartCoroutine(LoadAsync("CarDragRace/" + carName, callback));
	}

	public IEnumerator LoadCarXAsync(string carName, Action<UnityEngine.Object> callback)
	{
		yield return StartCoroutine(LoadAsync("CarX/" + carName, callback));
	}
}
