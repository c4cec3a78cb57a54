/*
 * Caches the number of ClearCoatType values, computed once by the static constructor.
 */
using System;

public static class ClearCoatTypeHelper {
	static ClearCoatTypeHelper() {
		_count = Enum.GetValues(typeof(ClearCoatType)).Length;
	}

	public static int Count {
		get {
			return _count;
		}
	}

	private static readonly int _count;
}
