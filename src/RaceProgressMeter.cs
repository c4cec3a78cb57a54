/*
 * Places one marker per race car on a line from the start transform to the finish transform,
 * according to the car's track progress. On enable it hides all markers, clears the car-to-marker
 * map and positions at once. Each FixedUpdate gives every newly seen car the next unused marker
 * from the player or opponent list, then moves every car's marker to its progress point.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaceProgressMeter : MonoBehaviour
{
        private TrackControl trackControl;
        private Race race;

        private int playerCount = 0;
        private int opponentCount = 0;
        public List<GameObject> playerMark;
        public List<GameObject> opponentMark;
        public Transform start;
        public Transform finish;

        public Dictionary<CarDragRace, GameObject> markersBind = new Dictionary<CarDragRace, GameObject>();

        void Init(GameObject mark, Vector3 point, CarDragRace car)
        {
                mark.SetActive(true);
                mark.transform.localPosition = point;
                // An existing binding is kept, so a car holds its first marker until the map is
                // cleared.
                if(!markersBind.ContainsKey(car))
                {
                    markersBind[car] = mark;
                }
        }

        void OnEnable()
        {
                race = Race.Instance;
                trackControl = TrackControl.Instance;

                playerCount = 0;
                opponentCount = 0;

                foreach (var mark in playerMark)
                {
                        mark.SetActive(false);
                }
                foreach (var mark in opponentMark)
                {
                        mark.SetActive(false);
                }
                markersBind.Clear();
                
                FixedUpdate();
        }

        void FixedUpdate()
        {
                if (!race)
                        return;

                for(int i = 0; i < race.cars.Count; i++)
                {
                        
                    var car = race.cars[i];

                    float progress = trackControl.GetProgress(car);

                    Vector3 point = new Vector3(start.localPosition.x, start.localPosition.y, start.localPosition.z);

                    // Only x follows progress; y and z stay at the start's. With start x -100,
                    // finish x 100 and progress 0.25, x becomes -50, and Mathf.Lerp clamps
                    // progress to 0..1.
                    point.x = Mathf.Lerp(start.localPosition.x, finish.localPosition.x, progress);
                    
                    if (!markersBind.ContainsKey(car))
                    {
                        if (car.isPlayerCar)
                        {
                                // Markers are handed out in list order, so each list needs at
                                // least as many markers as there are player or opponent cars.
                                Init(playerMark[playerCount], start.localPosition, car);
                                playerCount++;
                        }
                        else
                        {
                                Init(opponentMark[opponentCount], start.localPosition, car);
                                opponentCount++;
                        }
                    }

                    markersBind[car].transform.localPosition = point;
                }
        }
}
