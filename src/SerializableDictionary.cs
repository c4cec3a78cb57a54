/*
 * Lets Unity serialize a dictionary by copying its entries into two parallel lists before
 * serialization and rebuilding the dictionary from them afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	List<TKey> keys = new List<TKey>();
	
	[SerializeField]
	List<TValue> values = new List<TValue>();

	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();
		foreach (var pair in this)
		{
			keys.Add(pair.Key);
			values.Add(pair.Value);
		}
	}
	
	public void OnAfterDeserialize()
	{
		Clear();
		
		if (keys.Count != values.Count)
			throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
		
		// Entries are paired by list index, and a duplicate key makes Add throw.
		for (var i = 0; i < keys.Count; i++)
		{
			this.Add(keys[i], values[i]);
		}
	}
}
