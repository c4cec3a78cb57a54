/*
 * Holds the difficulty ranges per race distance that LevelData.GetRaceDifficulty uses, reached
 * through a static instance that the first component to wake sets and keeps across scene loads.
 * Awake packs the range fields into an array indexed by drag distance or slalom race distance.
 */
using System;
using UnityEngine;

public class LevelDataCommon : MonoBehaviour
{
    [System.Serializable]
    public class DifficultyInfo
    {
        public float from;
        public float to;

        public DifficultyInfo(float f, float t)
        {
            from = f;
            to = t;
        }
    }

    public DifficultyInfo drag_1 = new DifficultyInfo(-0.05f, 0.15f);
    public DifficultyInfo drag_1_2 = new DifficultyInfo(-0.05f, 0.15f);
    public DifficultyInfo drag_1_4 = new DifficultyInfo(-0.05f, 0.15f);

    public DifficultyInfo slalom_1 = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom_2 = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom_3 = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom_4 = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom_5 = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom2rw = new DifficultyInfo(0f, 0.25f);
    public DifficultyInfo slalom3_flat = new DifficultyInfo(0f, 0.25f);

    public DifficultyInfo Default = new DifficultyInfo(0f, 0.25f);

    DifficultyInfo[] diffs;

    /// <summary>
    /// Only the first instance becomes Instance; later ones still build their own array but are
    /// never returned.
    /// </summary>
    static LevelDataCommon _instance = null;
    public static LevelDataCommon Instance { get { return _instance; } }
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(_instance);
        }

        // The order matters: indices 0 to 2 are the drag distances and 3 to 9 the slalom entries.
        diffs = new [] { drag_1, drag_1_2, drag_1_4, slalom_1, slalom_2, slalom_3, slalom_4, slalom_5, slalom2rw, slalom3_flat};
    }

    public DifficultyInfo Get(LevelData l)
    {
        switch (l.raceType)
        {
            case LevelData.RaceType.Drag:
                return diffs[(int) l.dragDistance];
            case LevelData.RaceType.Slalom:
                // RaceDistance is the raw index, so the LevelData default of 3 selects slalom_1
                // and 9 selects slalom3_flat; Custom and Tutorial get Default.
                return diffs[l.RaceDistance];
            default:
                return Default;
        }
    }

    /// <summary>
    /// The caller passes the raw array index for both Drag and Slalom.
    /// </summary>
    public DifficultyInfo Get(LevelData.RaceType type, int t)
    {
        switch (type)
        {
            case LevelData.RaceType.Drag:
                return diffs[t];
            case LevelData.RaceType.Slalom:
                return diffs[t];
            default:
                return Default;
        }
    }
}
