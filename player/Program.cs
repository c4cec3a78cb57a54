// The start: Unity's part only. It makes the data folder, creates the first scene's entry object (a
// GameObject with Intro), runs frames until nothing is pending or the frame limit, and the game's log
// goes to the console.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 600;
        Directory.CreateDirectory(Application.persistentDataPath);
        Debug.Log("Player: data folder " + Application.persistentDataPath);
        new GameObject("Intro").AddComponent<Intro>();
        int frames = Frames.RunUntilIdle(frameLimit);
        Debug.Log("Player: ran " + frames + " frames, scene '" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "'");
        return 0;
    }
}
