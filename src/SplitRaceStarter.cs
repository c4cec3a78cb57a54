/*
 * At scene start, builds a split-screen level from a copy of the levelData template, adding the
 * profile cars whose models match car1 and car2 as player1 and player2. It then stores the level
 * in Settings and loads its scene, and DontDestroyOnLoad keeps the copy alive across the load.
 */
using UnityEngine;

public class SplitRaceStarter : MonoBehaviour
{
    public string car1;
    public string car2;

    public LevelData levelData;

	// Use this for initialization
	void Start ()
    {
        NetworkModel.Car c1 = Settings.Instance.profile.Cars.Find(c => c.Model == car1);
        NetworkModel.Car c2 = Settings.Instance.profile.Cars.Find(c => c.Model == car2);

        LevelData data = Instantiate(levelData.gameObject).GetComponent<LevelData>();

        AddCar(data, c1, "player1");
        AddCar(data, c2, "player2");

        data.SplitScreen = true;
        DontDestroyOnLoad(data);
        Settings.Instance.levelData = data;
        ActionButton.LoadScene(data.sceneName, data, null);
	}

    /// <summary>
    /// Each car is added as player data with its profile paint preset, upgrades and rating.
    /// </summary>
    void AddCar(LevelData currentLevel, NetworkModel.Car car, string playerName)
    {
        LevelData.OpponentCar playerCar = new LevelData.OpponentCar("player", car.Model, playerName);
        playerCar.DefinePaint = true;
        playerCar.PresetId = car.PaintId;
        playerCar.upgrades = new UpgradeData2.UpgradeList(car.Upgrades);
        playerCar.RuntimeRating = (float)car.Rating;
        currentLevel.playerData.Add(playerCar);
    }
}
