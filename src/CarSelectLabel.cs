/*
 * Lets each label step through the profile's cars with Next and Prev, wrapping at both ends. After
 * every change it writes the models shown by all labels under the same UI root into the level's
 * player car list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarSelectLabel : MonoBehaviour
{
    public UILabel label;
    int idx;

    public string currentCar => Settings.Instance.profile.Cars[idx].Model;

    void Start()
    {
        // Starts on the profile's current car; idx backs Next, Prev and currentCar.
        idx = Settings.Instance.profile.Cars.FindIndex(car => car.Model == Settings.Instance.profile.CurrentCar);
        UpdateText();
        UpdateLevelData();
    }

    public void Next()
    {
        SelectCar(idx + 1);
    }

    public void Prev()
    {
        SelectCar(idx - 1);
    }

    void SelectCar(int i)
    {
        var maxCars = Settings.Instance.profile.Cars.Count - 1;

        // Wraps around: with four cars, Next from index 3 goes to 0 and Prev from 0 goes to 3.
        idx = i;
        if (idx < 0)
        {
            idx = maxCars;
        }
        else if (idx > maxCars)
        {
            idx = 0;
        }

        UpdateText();
        UpdateLevelData();
    }


    void UpdateText()
    {
        label.text = currentCar;
    }

    /// <summary>
    /// Stores the cars selected by all labels in the level data.
    /// </summary>
    void UpdateLevelData()
    {
        // The list order follows hierarchy order under the root, so each label's position in
        // playerCars matches its place in the UI.
        var labels = label.root.GetComponentsInChildren<CarSelectLabel>();
        var carArray = new List<string>();

        foreach (var carLabel in labels)
        {
            carArray.Add(carLabel.currentCar);
        }

        Settings.Instance.levelData.playerCars = carArray;
        
        // Only the first label found under the root updates the profile's current car.
        if (labels[0] == this)
            Settings.Instance.profile.CurrentCar = carArray[0];
    }
}
