/*
 * Plays a countdown animation alongside the race's Countdown stage, and only while that stage is
 * active and showing numbers.
 */
using UnityEngine;

public class CountdownHud : MonoBehaviour {

    Race race;
    Countdown countdown;

    // Use this for initialization
    void Start() {
        race = Race.Instance;
        StageBase stage = race.stage;
        // Walks the stage chain and keeps the first Countdown found. With none found, countdown
        // stays null and Update does nothing.
        while (stage != null && countdown == null) {
            countdown = stage as Countdown;
            if (!countdown)
                stage = stage.next;
        }
    }

    // Update is called once per frame
    void Update() {
        if (!countdown || !countdown.stageActive || !countdown.showNumbers)
            return;

		// Restarts the clip from 0 whenever it stops, multiplying its speed by the clip length
		// over counerInitialValue. A clip of length 4 with a value of 2 doubles the speed.
		if (!GetComponent<Animation>().isPlaying) {
			GetComponent<Animation>()["Countdown"].time = 0;
			GetComponent<Animation>()["Countdown"].speed *= GetComponent<Animation>()["Countdown"].length / countdown.counerInitialValue;
			GetComponent<Animation>().Play("Countdown");
		}
    }
}
