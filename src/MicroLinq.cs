/*
 * Static helpers that work like a few LINQ operators but take the List<T> as an ordinary argument.
 * Each helper returns a new list, a new array or one element and leaves the source unchanged. The
 * single-element helpers return default(T) for an empty list.
 */
using System;
using System.Collections.Generic;

/** mikro LINQ for analogy of C# Extension Methods*/
public static class MicroLinq {

	/**
	 * source List<T>
	 */
	public static List<T> Shuffle<T>(List<T> source) {
		var originalSource = new List<T>(source);
		var result = new List<T>();
		var rand = new System.Random();
			
		while(originalSource.Count > 0) {
			// Remove deletes the first equal element, so with duplicates another slot may go, but
			// the result still holds the same values.
			var item = originalSource[rand.Next(0, originalSource.Count)];
			originalSource.Remove(item);
			result.Add(item);
		}
		return result;
	}

	/**
	 * source List<T>
	 */
	public static T Last<T>(List<T> source) {
		return source.Count > 0 ? source[source.Count -1] : default(T);
	}

	/**
	 * source List<T>
	 */
	public static T[] ToArray<T>(List<T> source) {
		var result = new T[source.Count];
		for (var i = 0; i < source.Count; i++) {
			result[i] = source[i];
		}
		return result;
	}
	public static List<T> Where<T>(List<T> source, Func<T, bool> predicate) {
		var newList = new List<T>();
		for (var i = 0; i < source.Count; i++) {
			var t = source[i];
			if (predicate(t)) newList.Add(t);
		}
			return newList;
	}
	public static T Random<T>(List<T> source) {
		if (source.Count == 0) return default(T);
		// Range with int bounds excludes the maximum, so the index stays in 0..Count-1.
		return source[UnityEngine.Random.Range(0, source.Count)];
	}
}
