/*
 * Plays the intro movie only on first launch, then in Start sets the static state to Logged and
 * loads the scene named by nextScene.
 */
using System.Collections;
using UnityEngine;

public class GsStartup : MonoBehaviour {
  public enum LogginState {
    NotYet,
    Logged,
    Error,
  }

  public static LogginState state { get; set; }

  /// <summary>
  /// Like TryLogginThrow, this only returns the stored state and attempts nothing.
  /// </summary>
  public static LogginState TryLoggin() {
    return state;
  }

  public static LogginState TryLogginThrow() {
    return state;
  }

  [SerializeField]
  string nextScene = "Start";

  void Awake() {
    TvOsMenuButtonAsHomeButton.AllowExit(false);

    // The flag is stored in PlayerPrefs, so the movie plays only while the key is missing or zero.
    int videoPlayed = PlayerPrefs.GetInt("_videoPlayed", 0);
    if (videoPlayed == 0) {
      Handheld.PlayFullScreenMovie("introduction.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
      PlayerPrefs.SetInt("_videoPlayed", 1);
    }
  }

  IEnumerator Start() {
    state = LogginState.NotYet;

    Debug.LogError("not GS_PLATFORM start");

    state = LogginState.Logged;

    TvOsMenuButtonAsHomeButton.ResetAllowExit(false);

    ActionButton.LoadScene(nextScene, null, null);
    yield break;
  }
}
