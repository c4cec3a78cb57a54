/*
 * Draws a fading trail behind a HUD marker from fifteen sprite copies set at the marker's recent
 * positions. Start spawns and tints the copies, and Update shifts a position history into them at
 * a fixed interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarHudMark : MonoBehaviour {
    public GameObject tailProto;

    Vector3[] lastPositions;
    private float elapsed;
    int tailNum = 15;

    List<GameObject> tailCollection = new List<GameObject>();

    float step = 0.2f;
    float maxS = 0.1f;

    void Start() {
        for (int i = 0; i < tailNum; i++) {
            GameObject tg = GameObject.Instantiate(tailProto) as GameObject;
            tg.transform.parent = transform;
            tg.transform.localRotation = Quaternion.identity;
            tg.transform.localScale = Vector3.one;

            tailCollection.Add(tg);
        }
        int depth = GetComponent<UISprite>().depth;
        lastPositions = new Vector3[tailCollection.Count];
        for (int i = 0; i < lastPositions.Length; i++) {
            Color color = tailCollection[i].GetComponent<UISprite>().color;
            // Each copy loses 0.05 red and 0.1 alpha per index and draws one depth lower. With a
            // prototype alpha of 1, copies from index 10 onward reach alpha 0.
            color.r -= 0.05f * i;
            color.a -= 0.1f * i;
            tailCollection[i].GetComponent<UISprite>().color = color;
            tailCollection[i].GetComponent<UISprite>().depth = depth - i - 1;
        }
        ResetPositions();
    }

    /// <summary>
    /// Collapses the whole trail onto the current position. It needs Start to have allocated the
    /// history.
    /// </summary>
    public void ResetPositions() {
        for (int i = 0; i < lastPositions.Length; i++) {
            lastPositions[i] = transform.position;
        }
    }

    void Update() {
        elapsed += Time.deltaTime;
        // When Distance2 from the newest sample exceeds maxS, the history is dropped and the timer
        // restarts.
        if (ObjectExtensions.Distance2(transform.position, lastPositions[0]) > maxS) {
            ResetPositions();
            elapsed = 0;
        }

        // Every step seconds the history moves back one slot, losing the oldest sample, and the
        // copies follow it.
        if (elapsed >= step) {
            for (int i = lastPositions.Length - 1; i > 0; i--)
                lastPositions[i] = lastPositions[i - 1];
            lastPositions[0] = transform.position;

            for (int i = 0; i < lastPositions.Length; i++) {
                tailCollection[i].transform.position = lastPositions[i];
            }
            elapsed = 0;
        }
    }
}
