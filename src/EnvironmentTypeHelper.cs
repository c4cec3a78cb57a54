/*
 * Maps environment types to name suffixes and caches the EnvironmentType value count in the static
 * constructor.
 */
using System;

public static class EnvironmentTypeHelper {
	static EnvironmentTypeHelper() {
		_count = Enum.GetValues(typeof(EnvironmentType)).Length;
	}

	public static string GetNameSuffix(EnvironmentType environment) {
		if (environment == EnvironmentType.Garage) {
			return "_garage";
		} else if (environment == EnvironmentType.Race) {
			return "_race";
		} else {
			// Any other environment gets no suffix.
			return String.Empty;
		}
	}

	public static int Count {
		get {
			return _count;
		}
	}

	private static int _count;
}
