/*
 * Lays out a row of gear widgets and swaps in the active widget for the player's current gear. It
 * rebuilds only when the gear changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearsHud : MonoBehaviour {

    CarDragRace playerCar;
    public List<GameObject> inactiveList = new List<GameObject>();
    public List<GameObject> activeList = new List<GameObject>();

    void OnEnable() {
        playerCar = CarDragRace.holder.Resolve("player");
        UpdateLabels();
    }

    void UpdateLabels() {
        // A gear of 0 or below highlights the first slot.
        int gear = Mathf.Max(1, playerCar.carX.gear) - 1; 
        int numGears = playerCar.carX.numGears;
        float factor = 0f;
        Vector3 pos = new Vector3();
        for( int i = 0; i < inactiveList.Count; i++) {
            // Slots past numGears are hidden but still take up layout space, and activeList must
            // be at least as long as inactiveList.
            inactiveList[i].SetActive(i != gear && i < numGears);
            activeList[i].SetActive(i == gear);
            GameObject go = i != gear ? inactiveList[i] : activeList[i];
            UIWidget wgt = go.GetComponent<UIWidget>();
            float offset = i != gear ? 5f : 15f;
            // Widgets are placed left to right with padding of 5, or 15 for the current gear. A
            // 20-wide first widget sits at x 15, and the next starts after 30.
            pos.x = factor + wgt.width / 2 + offset;
            wgt.transform.localPosition = pos;
            factor += wgt.width + offset * 2f;
        }

        lastGear = playerCar.carX.gear;
    }
    int lastGear;

    void Update() {
        if (playerCar != null && playerCar.carX.gear != lastGear)
            UpdateLabels();
    }
}
