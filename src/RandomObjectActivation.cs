/*
 * On start, activates a random set of up to objectsToActivate children and deactivates all the
 * others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomObjectActivation : MonoBehaviour
{
	public int objectsToActivate = 1;
	
	void Start()
	{
		List<int> indeces = new List<int>();
		for(int i = 0; i < transform.childCount; ++i) indeces.Add(i);

		HashSet<int> actives = new HashSet<int>();
		for(int i = 0; i < Mathf.Min(objectsToActivate, transform.childCount); ++i)
		{
			// Picks only from indices not chosen yet; with 5 children and objectsToActivate 2, two
			// different children end up active.
			int idx = UnityEngine.Random.Range(0, indeces.Count);
			actives.Add(indeces[idx]); //Активим конкретный объект
			indeces[idx] = indeces[indeces.Count - 1];	//Удаляем из списка индекс, что б не было дубликатов
			indeces.RemoveAt(indeces.Count - 1);
		}

		for(int i = 0; i < transform.childCount; ++i)
			transform.GetChild(i).gameObject.SetActive(actives.Contains(i));
	}
}
