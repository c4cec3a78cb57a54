/*
 * Runs the game's entry point twice against one data folder to check that the intro video plays
 * only on the first start, while both starts queue the Start scene. Console output is captured to
 * see which video played, and the loading queue is cleared around each run so that the assertions
 * only see items from that run.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    static string RunStart()
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Program.Main(new[] { "10" });
        }
        finally
        {
            // The console is restored in finally, so a throwing start does not leave later output
            // captured.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void TheIntroPlaysOnceAndAsksForTheStartScene()
    {
        string dataDir = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        LoadingScreen.loadingQueue.Clear();

        string first = RunStart();
        Assert.Contains("introduction.mp4", first);
        Assert.Equal(1, PlayerPrefs.GetInt("_videoPlayed"));
        Assert.Contains(LoadingScreen.loadingQueue, item => item.Data == "Start");

        // A new start reads the kept values back from the data folder.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // PlayerPrefs follows GAME_DATA_DIR, so a new folder shows no flag, which proves the flag
        // lives in the folder's file.
        Assert.False(PlayerPrefs.HasKey("_videoPlayed"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        LoadingScreen.loadingQueue.Clear();
        string second = RunStart();
        Assert.DoesNotContain("introduction.mp4", second);
        Assert.Contains(LoadingScreen.loadingQueue, item => item.Data == "Start");

        foreach (Intro intro in UnityEngine.Object.FindObjectsOfType<Intro>())
            UnityEngine.Object.DestroyImmediate(intro.gameObject);
        LoadingScreen.loadingQueue.Clear();
    }
}
