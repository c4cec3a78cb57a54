/*
 * Awake and OnDestroy pair RegisterDependency with UnregisterDependency for the component's
 * lifetime. StartCutScene starts a coroutine that moves and aims the camera once per frame for
 * duration seconds, then calls onFinish.
 */
using System;
using System.Collections;
using UnityEngine;
using dependency;

/// <summary>
/// Race intro: the camera circles the two starting cars, looking at the point between them, then
/// the race goes on.
/// </summary>
public class CutSceneController : MonoBehaviour
{
    public float duration = 3f;
    public float distance = 8f;
    public float height = 2f;
    public float turn = 180f;

    void Awake()
    {
        this.RegisterDependency(string.Empty);
    }

    void OnDestroy()
    {
        this.UnregisterDependency(string.Empty);
    }

    public void StartCutScene(CarDragRace car1, CarDragRace car2, Transform camera, Action onFinish)
    {
        StartCoroutine(Run(car1, car2, camera, onFinish));
    }

    IEnumerator Run(CarDragRace car1, CarDragRace car2, Transform camera, Action onFinish)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            // With no second car, the midpoint is just the first car's position.
            Vector3 center = (car1.transform.position + (car2 ? car2.transform.position : car1.transform.position)) * 0.5f;
            // The car's forward vector, stretched to distance, turns by the elapsed share of turn.
            // With turn 180 and duration 3, at 1.5 seconds it has turned 90 degrees, so the camera
            // sits off the car's right side.
            Vector3 offset = Quaternion.AngleAxis(turn * time / duration, Vector3.up) * (car1.transform.forward * distance);
            camera.position = center + offset + Vector3.up * height;
            camera.LookAt(center);
            yield return null;
        }
        // If duration is zero or less, the loop never runs, and onFinish is called from within
        // StartCutScene.
        if (onFinish != null)
            onFinish();
    }
}
