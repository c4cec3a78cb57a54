/*
 * Plays the intro movie only on the first run, tracked by a PlayerPrefs flag, while exiting
 * through the menu button is blocked. Start then loads the next scene.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
    [SerializeField]
    string nextScene = "Start";

    void Awake()
    {
        TvOsMenuButtonAsHomeButton.AllowExit(false);
        int watched = PlayerPrefs.GetInt("_videoPlayed", 0);
        if (watched == 0)
        {
            Handheld.PlayFullScreenMovie("introduction.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
            PlayerPrefs.SetInt("_videoPlayed", 1);
        }
    }

    void Start()
    {
        TvOsMenuButtonAsHomeButton.ResetAllowExit(false);
        ActionButton.LoadScene(nextScene);
    }
}
