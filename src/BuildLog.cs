/*
 * Routes log messages either to Unity's console or, while a build is running, into
 * BuildSettings.Instance.LogEntries, filtered by a verbosity chosen at the start. Begin clears the
 * stored entries, stores the verbosity, sets isBuilding and returns an instance meant for a using
 * block. Dispose clears isBuilding, appends a closing line that reflects HasErrors, and resets
 * HasErrors. While building, BuildSettings.Instance and BuildLogWindow must be set, since each
 * stored entry repaints that window, and LogException also needs BuildErrorsWindow.
 */
using System;

public class BuildLog : IDisposable
{
  private static BuildLog.Verbosity _verbosity;

  public static bool isBuilding { get; private set; }

  public static bool HasErrors { get; private set; }

  public static IWindow BuildLogWindow { get; set; }

  public static IWindow BuildErrorsWindow { get; set; }

  public static string Info { get; set; }

  public static int CurrentStep { get; set; }

  public static int TotalSteps { get; set; }

  public static int CurrentScene { get; set; }

  public static int TotalScenes { get; set; }

  public static string Scene { get; set; }

  public static void Log(string message, BuildLog.Verbosity verbosity = BuildLog.Verbosity.High)
  {
    if (BuildLog.isBuilding)
    {
      BuildLog.LogBuild(message, BuildSettings.LogEntry.Type.Message, true, verbosity, null);
    }
    else
    {
      UnityEngine.Debug.Log(message);
    }
  }

  public static void LogWarning(string message, BuildLog.Verbosity verbosity = BuildLog.Verbosity.High)
  {
    if (BuildLog.isBuilding)
    {
      BuildLog.LogBuild(message, BuildSettings.LogEntry.Type.Warning, true, verbosity, null);
    }
    else
    {
      UnityEngine.Debug.LogWarning(message);
    }
  }

  public static void LogError(string message, BuildLog.Verbosity verbosity = BuildLog.Verbosity.High)
  {
    if (BuildLog.isBuilding)
    {
      BuildLog.LogBuild(message, BuildSettings.LogEntry.Type.Error, true, verbosity, null);
    }
    else
    {
      UnityEngine.Debug.LogError(message);
    }
  }

  public static void LogException(Exception e)
  {
    if (BuildLog.isBuilding)
    {
      // Only this path sets HasErrors; LogError and DisplayDialog store Error entries without
      // setting it, so the closing line reports errors only after an exception.
      BuildLog.LogBuild(e.Message, BuildSettings.LogEntry.Type.Error, true, BuildLog.Verbosity.High, e);
      BuildLog.BuildErrorsWindow.Focus();
      BuildLog.BuildErrorsWindow.Repaint();
      BuildLog.HasErrors = true;
    }
    else
    {
      UnityEngine.Debug.LogException(e);
    }
  }

  public static void DisplayDialog(string title, string message, string ok)
  {
    if (!BuildLog.isBuilding)
      return;
    BuildLog.LogBuild(message, BuildSettings.LogEntry.Type.Error, true, BuildLog.Verbosity.High, null);
  }

  /// <summary>
  /// Stores the message as an Error entry while building, and in either case returns inEditorResult
  /// without showing anything.
  /// </summary>
  public static bool DisplayDialog(string title, string message, string ok, string cancel, bool inEditorResult)
  {
    if (!BuildLog.isBuilding)
      return inEditorResult;
    BuildLog.LogBuild(message, BuildSettings.LogEntry.Type.Error, true, BuildLog.Verbosity.High, null);
    return inEditorResult;
  }

  public static void LogBuild(string message, BuildSettings.LogEntry.Type type, bool scene = true, BuildLog.Verbosity verbosity = BuildLog.Verbosity.High, Exception e = null)
  {
    // High is 0 and Normal is 1, so an entry is dropped when its level is above the chosen one:
    // with High chosen only High entries are kept, with Normal both are.
    if (verbosity > BuildLog._verbosity)
      return;
    // Scene entries get the current Scene name as a prefix, e.g. Scene "City" and message "done"
    // give ">City -> done"; with scene false the result is ">done".
    message = !scene ? ">" + message : ">" + BuildLog.Scene + " -> " + message;
    BuildSettings.Instance.LogEntries.Add(new BuildSettings.LogEntry()
    {
      Message = message,
      MessageType = type,
      StackTrace = e == null ? null : e.StackTrace
    });
    BuildLog.BuildLogWindow.Repaint();
  }

  public static void DisplayProgressBar(string title, string info, float progress)
  {
  }

  public static bool DisplayCancelableProgressBar(string title, string info, float progress)
  {
    return false;
  }

  public static void ClearProgressBar()
  {
  }

  public static void Update()
  {
  }

  /// <summary>
  /// Clears only the progress fields; HasErrors, isBuilding and the verbosity keep their values.
  /// </summary>
  public static void Reset()
  {
    BuildLog.Info = string.Empty;
    BuildLog.Scene = string.Empty;
    BuildLog.TotalSteps = 0;
    BuildLog.TotalScenes = 0;
    BuildLog.CurrentStep = 0;
    BuildLog.CurrentScene = 0;
  }

  public static BuildLog Begin(BuildLog.Verbosity verbosity)
  {
    BuildSettings.Instance.LogEntries.Clear();
    BuildLog.BuildLogWindow.Repaint();
    BuildLog._verbosity = verbosity;
    BuildLog.isBuilding = true;
    return new BuildLog();
  }

  public void Dispose()
  {
    // isBuilding is cleared first, but LogBuild does not test it, so the closing line is still
    // stored; it passes scene false and so gets no scene prefix.
    BuildLog.isBuilding = false;
    if (BuildLog.HasErrors)
      BuildLog.LogBuild(" ====== Build finished with errors ======", BuildSettings.LogEntry.Type.Error, false, BuildLog.Verbosity.High, null);
    else
      BuildLog.LogBuild(" ====== Build finished ======", BuildSettings.LogEntry.Type.Message, false, BuildLog.Verbosity.High, null);
    BuildLog.HasErrors = false;
  }

  public enum Verbosity
  {
    High,
    Normal,
  }
}
