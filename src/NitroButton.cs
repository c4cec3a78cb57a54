/*
 * Nitro button for the named car: each press or scroll fires nitro for the upgrade's duration
 * until the upgrade's charge count is used up, while a circle sprite drains. The use count resets
 * only when OnEnable resolves a different car, so re-enabling for the same car keeps the spent
 * count.
 */
using UnityEngine;

public class NitroButton : MonoBehaviour
{
    public string playerName
        = "player";

    CarDragRace playerCar;
    CarUpgradeData carUpgrade;
	
    public UISprite circle;

    float elapsed = 0;
    int nitroNum = 0;
	
    bool _appliedByButton = false;



    bool nitroEnabled
    {
        get
        {
            return nitroNum < maxNitroNum;
        }
    }

    int maxNitroNum
    {
        get
        {
            return carUpgrade.nitroCount;
        }
    }

    float maxTime
    {
        get
        {
            return carUpgrade.nitroDuration;
        }
    }

    void OnEnable()
    {
        var newPlayerCar = CarDragRace.holder.Resolve(playerName);
        if (playerCar != newPlayerCar)
        {
            playerCar = newPlayerCar;
            carUpgrade = playerCar.GetComponent<CarUpgradeData>();
            nitroNum = 0;
        }

        Reset();
    }

    void OnPress(bool pressure)
    {
        // Ignored while a charge is already active, so repeated presses cannot stack charges or
        // waste them.
        if (pressure && playerCar != null && !playerCar.IsNitroChargeActive && nitroEnabled)
        {
            nitroNum++;

            playerCar.ApplyNitro(maxTime);
            
            _appliedByButton = true;
        }
    }

    void OnScroll(float val)
    {
        if (Mathf.Abs(val) > float.Epsilon)
            OnPress(true);
    }

    void Update()
    {

        if (_appliedByButton && playerCar != null && playerCar.IsNitroChargeActive)
        {
            elapsed += Time.deltaTime;
            // Fill falls from 1 to 0 over the duration; with a 2 second duration, 1 second in
            // gives 1 - 1/2 = 0.5.
            circle.fillAmount = 1 - elapsed / maxTime;

            if (elapsed >= maxTime)
            {
                Reset();
            }
        }
        else if (GetComponent<Collider>().enabled != nitroEnabled)
        {
            // Reached when the collider's state no longer matches whether charges remain; Reset
            // brings the collider and child objects back in line.
            Reset();
        }
    }

    void Reset()
    {
        elapsed = 0;
        circle.fillAmount = 1f;
        GetComponent<Collider>().enabled = nitroEnabled;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(nitroEnabled);
        }
    }
}
