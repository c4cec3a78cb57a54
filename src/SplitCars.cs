using UnityEngine;

/// <summary>
/// Cars and levels of local split-screen races: three cars per car class, carN_8 for the first
/// class down to carN_0 for the fifth, and one level per class.
/// </summary>
public class SplitCars : MonoBehaviour
{
    public LocalMultiplayerCarSettings.CarInfo car1_8, car2_8, car3_8;
    public LocalMultiplayerCarSettings.CarInfo car1_4, car2_4, car3_4;
    public LocalMultiplayerCarSettings.CarInfo car1_2, car2_2, car3_2;
    public LocalMultiplayerCarSettings.CarInfo car1_1, car2_1, car3_1;
    public LocalMultiplayerCarSettings.CarInfo car1_0, car2_0, car3_0;
    public LevelData[] chapterLevels = new LevelData[5];

    /// <summary>
    /// Builds the profile cars of all the classes; forceRatings rebuilds them and works out their
    /// ratings again.
    /// </summary>
    public void Init(bool forceRatings = false)
    {
        var cars = new[] {
            car1_8, car2_8, car3_8, car1_4, car2_4, car3_4, car1_2, car2_2, car3_2,
            car1_1, car2_1, car3_1, car1_0, car2_0, car3_0 };
        LocalMultiplayerCarSettings.InitCars(cars, chapterLevels, forceRatings);
    }

    /// <summary>
    /// Level of a car class, 0 for the first.
    /// </summary>
    public LevelData ChapterLevel(int chapter)
    {
        return chapterLevels[chapter];
    }
}
