/*
 * Holds the persisted build configuration as a Unity ScriptableObject: build flags, version
 * numbers, the stored build log, and the scenes found under the build scenes folder, grouped by
 * subfolder. Reload brings the scene list in line with the .unity files on disk. It keeps existing
 * entries with their settings, adds new ones enabled, drops ones whose file is gone, and then
 * rebuilds the groups from each scene's folder. Scene and Group share per-stage flags through
 * Item, and LogEntry is the record BuildLog appends during a build. The shared instance is read
 * through the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class BuildSettings : ScriptableObject
{
  public const string SettingsFile = "Assets/Scripts/Build/Settings/BuildSettings.asset";
  /// <summary>
  /// Appended to Application.dataPath in Reload. BuildScenesPath names the same folder in
  /// project-relative form and must agree with it, because Reload strips BuildScenesPath from each
  /// scene path to find its subfolder.
  /// </summary>
  public const string ScenesPath = "/Scenes/Build/";
  public const string BuildScenesPath = "Assets/Scenes/Build/";
  public const string DefaultName = "build";
  private static BuildSettings _settings;
  [SerializeField]
  private string _file;
  [SerializeField]
  private List<BuildSettings.LogEntry> _logEntries = new List<BuildSettings.LogEntry>();
  [SerializeField]
  private List<BuildSettings.Scene> _scenes = new List<BuildSettings.Scene>();
  [SerializeField]
  private List<BuildSettings.Group> _groups = new List<BuildSettings.Group>();
  [SerializeField]
  private bool _rebuild;
  [SerializeField]
  private bool _development = true;
  [SerializeField]
  private bool _connectWithProfiler = true;
  [SerializeField]
  private bool _allowDebugging = true;
  [SerializeField]
  private bool _useMonoBackend;
  [SerializeField]
  private bool _fastDebug;
  [SerializeField]
  private bool _autoRunPlayer = true;
  [SerializeField]
  private string _startupScene;
  [SerializeField]
  private bool _cheatMenu;
  [SerializeField]
  private bool _useLocale;
  [SerializeField]
  private bool _disableLogs;
  [SerializeField]
  private bool _fpsMeter;
  [SerializeField]
  private bool _splitBuild;
  public bool DebugStats;
  public bool ProductionOnline;
  [SerializeField]
  private int _majorCode = 1;
  [SerializeField]
  private int _branchCode = 1;
  [SerializeField]
  private int _bundleVersionCode = 1;
  /// <summary>
  /// Versions, VersionCodes and TargetDefines are parallel arrays of seven entries; items at the
  /// same index belong together.
  /// </summary>
  public static string[] Versions = new string[7]{ "Generic", "Tegra", "PowerVR", "Adreno", "GLES 2.0", "GLES 3.0", "Mali-T602" };
  public static int[] VersionCodes = new int[7]{ 100000, 300000, 400000, 500000, 100000, 200000, 600000 };
  public static string[] TargetDefines = new string[7]{ "BUILD_GENERIC", "BUILD_TEGRA", "BUILD_POWER_VR", "BUILD_ADRENO", "BUILD_GLES_2_0", "BUILD_GLES_3_0", "BUILD_MALI_T602" };
  [SerializeField]
  private bool _protected = true;
  [SerializeField]
  private bool _useOnDemandResources = true;
  [SerializeField]
  private bool _compressOnDemandResources = true;

  /// <summary>
  /// Returns the static _settings reference, which BuildLog uses when storing log entries.
  /// </summary>
  public static BuildSettings Instance
  {
    get
    {
      return BuildSettings._settings;
    }
  }

  public List<BuildSettings.LogEntry> LogEntries
  {
    get
    {
      return this._logEntries;
    }
  }

  public bool Rebuild
  {
    get
    {
      return this._rebuild;
    }
    set
    {
      this._rebuild = value;
    }
  }

  public bool Development
  {
    get
    {
      return this._development;
    }
    set
    {
      this._development = value;
    }
  }

  public bool ConnectWithProfiler
  {
    get
    {
      return this._connectWithProfiler;
    }
    set
    {
      this._connectWithProfiler = value;
    }
  }

  public bool AllowDebugging
  {
    get
    {
      return this._allowDebugging;
    }
    set
    {
      this._allowDebugging = value;
    }
  }

  public bool UseMonoBackend
  {
    get
    {
      return this._useMonoBackend;
    }
    set
    {
      this._useMonoBackend = value;
    }
  }

  public bool FastDebug
  {
    get
    {
      return this._fastDebug;
    }
    set
    {
      this._fastDebug = value;
    }
  }

  public bool AutoRunPlayer
  {
    get
    {
      return this._autoRunPlayer;
    }
    set
    {
      this._autoRunPlayer = value;
    }
  }

  public List<BuildSettings.Scene> Scenes
  {
    get
    {
      return this._scenes;
    }
  }

  public List<BuildSettings.Group> Groups
  {
    get
    {
      return this._groups;
    }
  }

  public string StartupScene
  {
    get
    {
      return this._startupScene;
    }
    set
    {
      this._startupScene = value;
    }
  }

  public bool CheatMenu
  {
    get
    {
      return this._cheatMenu;
    }
    set
    {
      this._cheatMenu = value;
    }
  }

  public bool UseLocale
  {
    get
    {
      return this._useLocale;
    }
    set
    {
      this._useLocale = value;
    }
  }

  public bool DisableLogs
  {
    get
    {
      return this._disableLogs;
    }
    set
    {
      this._disableLogs = value;
    }
  }

  public bool FpsMeter
  {
    get
    {
      return this._fpsMeter;
    }
    set
    {
      this._fpsMeter = value;
    }
  }

  public bool SplitBuild
  {
    get
    {
      return this._splitBuild;
    }
    set
    {
      this._splitBuild = value;
    }
  }

  public int MajorCode
  {
    get
    {
      return this._majorCode;
    }
    set
    {
      this._majorCode = value;
    }
  }

  public int BranchCode
  {
    get
    {
      return this._branchCode;
    }
    set
    {
      this._branchCode = value;
    }
  }

  public int VersionCode
  {
    get
    {
      return this._bundleVersionCode;
    }
    set
    {
      this._bundleVersionCode = value;
    }
  }

  public string File
  {
    get
    {
      return this._file;
    }
    set
    {
      this._file = value;
    }
  }

  public bool Protected
  {
    get
    {
      return this._protected;
    }
    set
    {
      this._protected = value;
    }
  }

  public bool UseOnDemandResources
  {
    get
    {
      return this._useOnDemandResources;
    }
    set
    {
      this._useOnDemandResources = value;
    }
  }

  public bool CompressOnDemandResources
  {
    get
    {
      return this._compressOnDemandResources;
    }
    set
    {
      this._compressOnDemandResources = value;
    }
  }

  /// <summary>
  /// Lists are recreated when null so the steps below can use them.
  /// </summary>
  public void Reload()
  {
    if (this._scenes == null)
      this._scenes = new List<BuildSettings.Scene>();
    if (this._logEntries == null)
      this._logEntries = new List<BuildSettings.LogEntry>();
    // AllDirectories also finds scenes in subfolders, which then form groups by folder.
    string[] files = Directory.GetFiles(Application.dataPath + ScenesPath, "*", SearchOption.AllDirectories);
    for (int index = 0; index < files.Length; ++index)
    {
      string path = files[index];
      // Only .unity files become scenes; other files stay in the array as absolute paths, so they
      // never match a scene Path in the removal pass below.
      if (System.IO.Path.GetExtension(path) == ".unity")
      {
        // Turns the absolute path into a project-relative one with forward slashes, e.g. dataPath
        // "C:/Proj/Assets" and file "C:/Proj/Assets/Scenes/Build/City/Main.unity" give
        // "Assets/Scenes/Build/City/Main.unity".
        string file = path.Replace(Application.dataPath, "Assets").Replace("\\", "/");
        // Existing entries are matched by path and left untouched, so their flags and hashes
        // survive a reload; an unmatched file is added enabled, and setting its Path also sets its
        // Name.
        BuildSettings.Scene scene = this._scenes.Find(x => x.Path == file);
        if (scene == null)
          this._scenes.Add(new BuildSettings.Scene()
          {
            Path = file,
            Enabled = true
          });
        // The converted path is written back so the removal pass compares project-relative paths
        // on both sides.
        files[index] = file;
      }
    }
    // Scenes whose file is no longer present are removed; the loop runs backwards so RemoveAt does
    // not shift entries that are not yet checked.
    for (int index = this._scenes.Count - 1; index > -1; --index)
    {
      string sceneInBuild = Array.Find<string>(files, x => x == this._scenes[index].Path);
      if (sceneInBuild == null)
        this._scenes.RemoveAt(index);
    }
    if (this._groups == null)
      this._groups = new List<BuildSettings.Group>();
    // Group scene lists are not serialized and are rebuilt here from scratch; clearing them first
    // keeps a repeated Reload from adding each scene twice.
    using (List<BuildSettings.Group>.Enumerator enumerator = this._groups.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.Scenes.Clear();
    }
    HashSet<BuildSettings.Group> groupSet = new HashSet<BuildSettings.Group>();
    using (List<BuildSettings.Scene>.Enumerator enumerator1 = this._scenes.GetEnumerator())
    {
      while (enumerator1.MoveNext())
      {
        BuildSettings.Scene current = enumerator1.Current;
        // Strips the build folder and keeps the last folder name, e.g.
        // "Assets/Scenes/Build/City/Main.unity" becomes "City/Main.unity" and group "City". A
        // scene directly in the build folder has an empty directory and so falls into the group
        // named by the empty string.
        string folder = System.IO.Path.GetDirectoryName(current.Path.Replace(BuildScenesPath, string.Empty));
        if (folder == null)
          folder = string.Empty;
        else
          folder = folder.Split('/').Last();
        // Groups are reused by name so their serialized flags persist; a name seen for the first
        // time creates a new group.
        BuildSettings.Group group = this._groups.Find(x => x.Name == folder);
        if (group == null)
        {
          group = new BuildSettings.Group();
          group.Name = folder;
          this._groups.Add(group);
        }
        group.Scenes.Add(current);
        groupSet.Add(group);
      }
    }
    // Groups that received no scene in this pass are removed, iterating backwards for the same
    // reason as the scene pass.
    for (int index = this._groups.Count - 1; index > -1; --index)
    {
      if (!groupSet.Contains(this._groups[index]) || this._groups[index].Scenes.Count == 0)
        this._groups.RemoveAt(index);
    }
  }

  public void Save()
  {
  }

  /// <summary>
  /// Packs the three codes into one integer, e.g. major 1, branch 2, bundle 3 give 10000 + 200 + 3
  /// = 10203. Branch and bundle have to stay within 0 to 99 for different versions to give
  /// different codes, since 100 would carry into the next field.
  /// </summary>
  public int GetBundleVersionCode()
  {
    return this._majorCode * 10000 + this._branchCode * 100 + this._bundleVersionCode;
  }

  /// <summary>
  /// Formats the same values with two-digit branch and bundle parts, e.g. 1, 2 and 3 give
  /// "1.02.03".
  /// </summary>
  public string GetBundleVersionCodeString()
  {
    return string.Concat(new object[5]{ this._majorCode, ".", this._branchCode.ToString("D2"), ".", this._bundleVersionCode.ToString("D2") });
  }

  /// <summary>
  /// Common serialized fields for Scene and Group: a name, an enabled flag and one flag per build
  /// stage, all flags on by default.
  /// </summary>
  [Serializable]
  public class Item
  {
    [SerializeField]
    private string _name;
    [SerializeField]
    private bool _enabled = true;
    [SerializeField]
    private bool _carAmbient = true;
    [SerializeField]
    private bool _staticScene = true;
    [SerializeField]
    private bool _splines = true;
    [SerializeField]
    private bool _impostors = true;

    public string Name
    {
      get
      {
        return this._name;
      }
      set
      {
        this._name = value;
      }
    }

    public bool Enabled
    {
      get
      {
        return this._enabled;
      }
      set
      {
        this._enabled = value;
      }
    }

    public bool CarAmbient
    {
      get
      {
        return this._carAmbient;
      }
      set
      {
        this._carAmbient = value;
      }
    }

    public bool StaticScene
    {
      get
      {
        return this._staticScene;
      }
      set
      {
        this._staticScene = value;
      }
    }

    public bool Splines
    {
      get
      {
        return this._splines;
      }
      set
      {
        this._splines = value;
      }
    }

    public bool Impostors
    {
      get
      {
        return this._impostors;
      }
      set
      {
        this._impostors = value;
      }
    }
  }

  /// <summary>
  /// A build scene tracked by its project-relative path, with a stored hash per build stage and an
  /// atlas group number.
  /// </summary>
  [Serializable]
  public class Scene : BuildSettings.Item
  {
    [SerializeField]
    private string _path;
    [SerializeField]
    private int _carAmbientBuildHash;
    [SerializeField]
    private int _staticSceneBuildHash;
    [SerializeField]
    private int _splinesSceneBuildHash;
    [SerializeField]
    private int _atlasGroup;
    [SerializeField]
    private bool _hidden;

    public string Path
    {
      get
      {
        return this._path;
      }
      // Setting the path also sets Name to the file name without extension, e.g.
      // "Assets/Scenes/Build/City/Main.unity" gives "Main".
      set
      {
        this._path = value;
        this.Name = System.IO.Path.GetFileNameWithoutExtension(this._path);
      }
    }

    public int CarAmbientBuildHash
    {
      get
      {
        return this._carAmbientBuildHash;
      }
      set
      {
        this._carAmbientBuildHash = value;
      }
    }

    public int StaticSceneBuildHash
    {
      get
      {
        return this._staticSceneBuildHash;
      }
      set
      {
        this._staticSceneBuildHash = value;
      }
    }

    public int SplinesSceneBuildHash
    {
      get
      {
        return this._splinesSceneBuildHash;
      }
      set
      {
        this._splinesSceneBuildHash = value;
      }
    }

    public int AtlasGroup
    {
      get
      {
        return this._atlasGroup;
      }
      set
      {
        this._atlasGroup = value;
      }
    }

    public bool Hidden
    {
      get
      {
        return this._hidden;
      }
      set
      {
        this._hidden = value;
      }
    }

    /// <summary>
    /// BuildResult and Buld are auto-properties without SerializeField, so Unity does not save them
    /// with the asset.
    /// </summary>
    public BuildResult BuildResult { get; set; }

    public bool Buld { get; set; }

    /// <summary>
    /// Sets to 0 the stored hash of each stage whose flag is set in buildType; the Player flag
    /// clears the splines hash. E.g. CarAmbient together with Player zeroes CarAmbientBuildHash and
    /// SplinesSceneBuildHash and leaves StaticSceneBuildHash as it was.
    /// </summary>
    public void MarkRebuild(BuildType buildType)
    {
      if ((buildType & BuildType.CarAmbient) != BuildType.None)
        this.CarAmbientBuildHash = 0;
      if ((buildType & BuildType.StaticScene) != BuildType.None)
        this.StaticSceneBuildHash = 0;
      if ((buildType & BuildType.Player) == BuildType.None)
        return;
      this.SplinesSceneBuildHash = 0;
    }
  }

  /// <summary>
  /// A folder of build scenes as formed by Reload.
  /// </summary>
  [Serializable]
  public class Group : BuildSettings.Item
  {
    [SerializeField]
    private bool _fold;
    [SerializeField]
    private bool _carAmbientPrev = true;
    [SerializeField]
    private bool _staticScenePrev = true;
    [SerializeField]
    private bool _splinesPrev = true;
    [SerializeField]
    private bool _impostorsPrev = true;
    [SerializeField]
    private bool _enabledPrev = true;
    /// <summary>
    /// Has no SerializeField, so Unity does not save it; Reload refills it on each call.
    /// </summary>
    private List<BuildSettings.Scene> _scenes = new List<BuildSettings.Scene>();

    public bool Fold
    {
      get
      {
        return this._fold;
      }
      set
      {
        this._fold = value;
      }
    }

    public bool CarAmbientPrev
    {
      get
      {
        return this._carAmbientPrev;
      }
      set
      {
        this._carAmbientPrev = value;
      }
    }

    public bool StaticScenePrev
    {
      get
      {
        return this._staticScenePrev;
      }
      set
      {
        this._staticScenePrev = value;
      }
    }

    public bool SplinesPrev
    {
      get
      {
        return this._splinesPrev;
      }
      set
      {
        this._splinesPrev = value;
      }
    }

    public bool ImpostorsPrev
    {
      get
      {
        return this._impostorsPrev;
      }
      set
      {
        this._impostorsPrev = value;
      }
    }

    public bool EnabledPrev
    {
      get
      {
        return this._enabledPrev;
      }
      set
      {
        this._enabledPrev = value;
      }
    }

    public List<BuildSettings.Scene> Scenes
    {
      get
      {
        return this._scenes;
      }
      set
      {
        this._scenes = value;
      }
    }
  }

  /// <summary>
  /// One stored log line with its type, an optional stack trace and a fold state; BuildLog.LogBuild
  /// creates these entries.
  /// </summary>
  [Serializable]
  public class LogEntry
  {
    [SerializeField]
    private string _message;
    [SerializeField]
    private BuildSettings.LogEntry.Type _type;
    [SerializeField]
    private string _stackTrace;
    [SerializeField]
    private bool _fold;

    public string Message
    {
      get
      {
        return this._message;
      }
      set
      {
        this._message = value;
      }
    }

    public BuildSettings.LogEntry.Type MessageType
    {
      get
      {
        return this._type;
      }
      set
      {
        this._type = value;
      }
    }

    public string StackTrace
    {
      get
      {
        return this._stackTrace;
      }
      set
      {
        this._stackTrace = value;
      }
    }

    public bool Fold
    {
      get
      {
        return this._fold;
      }
      set
      {
        this._fold = value;
      }
    }

    public enum Type
    {
      Message,
      Warning,
      Error,
    }
  }
}
