/*
 * Defines the four quality levels and turns a level, or its integer value, into a display name.
 */
using UnityEngine;

public class Quality {
    public const int LevelCount = 4;

    public enum Level {
        Auto = 0,
        Low,
        Medium,
        High
    }

    public static string ToString(int level) {
        return ToString((Level)level);
    }

    public static string ToString(Level level) {
        switch (level) {
            case Level.Auto: return "Auto";
            case Level.Low: return "Low";
            case Level.Medium: return "Medium";
            case Level.High: return "High";
        }
        // Reached for integers outside 0-3, because casting any int to the enum succeeds.
        return "Unknown";
    }
}
