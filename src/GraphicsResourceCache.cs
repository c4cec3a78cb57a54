/*
 * Reference-counted cache of Unity objects keyed by KeyType. getRef hands back the cached object
 * and increments its count, or builds a new one with the caller's factory. releaseRef decrements
 * the count and destroys the object when it reaches zero. Purge destroys every entry regardless of
 * count, so each getRef needs a matching releaseRef of the returned object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GraphicsResourceCache<KeyType, ResourceType>
	where KeyType : IEquatable<KeyType>
	where ResourceType : UnityEngine.Object
{
	private class Value
	{
		public ResourceType resource;
		public int refCount;
	}

	private Dictionary<KeyType, Value> _cache = new Dictionary<KeyType, Value>();

	public GraphicsResourceCache()
	{
	}

	public void Purge()
	{
		foreach (KeyValuePair<KeyType, Value> valuePair in _cache)
		{
			DestroyInternal(valuePair.Value.resource);
		}
		_cache.Clear();
	}

	public ResourceType getRef(KeyType key,  Func<KeyType, ResourceType> factory)
	{
		Value v = null;
		if (_cache.TryGetValue(key, out v))
		{
			// Unity's overloaded == treats destroyed objects as null, so an entry destroyed
			// elsewhere is dropped and rebuilt with count 1.
			if (v.resource == null)
			{
				_cache.Remove(key);
			}
			else
			{
				v.refCount++;
				return v.resource;
			}
		}

		v = new Value();
		// If the factory throws, nothing is added; if it returns null, the entry is still stored
		// and the next getRef for this key rebuilds it.
		v.resource = factory(key);
		v.refCount = 1;
		_cache.Add(key, v);

		return v.resource;
	}

	public void releaseRef(ResourceType resource)
	{
		if(resource == null)
		{
			return;
		}

		// Linear search by object; objects not found in the cache are ignored. The return right
		// after Remove stops the loop before it continues over the changed dictionary.
		foreach (KeyValuePair<KeyType, Value> valuePair in _cache)
		{
			if (valuePair.Value.resource == resource)
			{
				valuePair.Value.refCount--;
				if (valuePair.Value.refCount == 0)
				{
					DestroyInternal(valuePair.Value.resource);
					_cache.Remove(valuePair.Key);
				}
				return;
			}
		}
	}

	private static void DestroyInternal(UnityEngine.Object obj)
	{
		// Destroy defers destruction and is for play mode, while edit-mode code must use
		// DestroyImmediate.
		if(Application.isPlaying)
		{
			UnityEngine.Object.Destroy(obj);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(obj);
		}
	}
}
