/*
 * On Start, clears the static isFinished flag and launches the _Rebuild coroutine, which ends on
 * its first step without rendering anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CarThumbnailsRebuilder : MonoBehaviour
{
    [HideInInspector]
    public string carForRend = string.Empty;

    public CarThumbnails carThumbnails;
    public bool onlyNew;
    public static bool isFinished;

    void Start()
    {
        isFinished = false;
        StartCoroutine(_Rebuild());
    }

    IEnumerator _Rebuild()
    {
        yield break;
    }

	public static void Rebuild(string carName = "")
	{
	}
}
