/*
 * Editable store for one FettyChampSetting, held in a ScriptableObject asset. A lazily made
 * singleton loads the asset by name from Resources or, when none exists, makes an unsaved
 * in-memory instance. Static properties read and write the held setting and call DirtyEditor only
 * when a value actually changes. LoadSettingsFromJSON replaces the whole setting from a text file
 * under the project's data folder.
 */
using System.IO;
using UnityEngine;

public class FettyChampSettingGenerator : ScriptableObject {
	/// <summary>
	/// Name passed to Resources.Load, so the asset must sit in a Resources folder under this name.
	/// </summary>
	private const string AssetName = "FettyChampSettings";
	/// <summary>
	/// Relative to Application.dataPath. Inside this class the constant hides System.IO.Path, which
	/// is why that type is written out in full below.
	/// </summary>
	private const string Path = "Scripts/GUI/Menu/Championship/Fetty/ChampSettings/Resources";
	private const string AssetExtension = ".asset";	

	
	[SerializeField]
	private FettyChampSetting setting = new FettyChampSetting();

	private static FettyChampSettingGenerator _instance;
	/// <summary>
	/// Whatever instance is found or created is kept in _instance, so later calls do not search
	/// Resources again.
	/// </summary>
	private static FettyChampSettingGenerator Instance
	{
		get
		{
            if (_instance == null)
            {
                _instance = Resources.Load(AssetName) as FettyChampSettingGenerator;
                if (_instance == null)
                {
                    _instance = CreateInstance<FettyChampSettingGenerator>();
                }
            }

			return _instance;
		}
	}

    public static string FettyChampId
    {
        get { return Instance.setting.fettyChampId; }
        set
        {
            if (Instance.setting.fettyChampId != value)
            {
                Instance.setting.fettyChampId = value;
                DirtyEditor();
            }
        }
    }
    public static string Description
    {
        get { return Instance.setting.description; }
        set
        {
            if (Instance.setting.description != value)
            {
                Instance.setting.description = value;
                DirtyEditor();
            }
        }
    }

    /// <summary>
    /// WeekCar and Offer declare no equality of their own, so these setters compare references.
    /// Assigning a different object counts as a change; editing the held object in place does not
    /// call DirtyEditor.
    /// </summary>
    public static FettyChampSetting.WeekCar WeekCar0
    {
        get { return Instance.setting.weekCar0; }
        set
        {
            if (Instance.setting.weekCar0 != value)
            {
                Instance.setting.weekCar0 = value;
                DirtyEditor();
            }
        }
    }
    public static FettyChampSetting.WeekCar WeekCar1
    {
        get { return Instance.setting.weekCar1; }
        set
        {
            if (Instance.setting.weekCar1 != value)
            {
                Instance.setting.weekCar1 = value;
                DirtyEditor();
            }
        }
    }
    public static FettyChampSetting.WeekCar WeekCar2
    {
        get { return Instance.setting.weekCar2; }
        set
        {
            if (Instance.setting.weekCar2 != value)
            {
                Instance.setting.weekCar2 = value;
                DirtyEditor();
            }
        }
    }
    public static FettyChampSetting.WeekCar WeekCar3
    {
        get { return Instance.setting.weekCar3; }
        set
        {
            if (Instance.setting.weekCar3 != value)
            {
                Instance.setting.weekCar3 = value;
                DirtyEditor();
            }
        }
    }
    public static FettyChampSetting.Offer CollectAllOffer
    {
        get { return Instance.setting.collectOffer; }
        set
        {
            if (Instance.setting.collectOffer != value)
            {
                Instance.setting.collectOffer = value;
                DirtyEditor();
            }
        }
    }

    /// <summary>
    /// Reads json0.txt from the settings folder; File.ReadAllText throws if the file is missing.
    /// JsonUtility builds a fresh setting, so no week car list cached by the old one carries over.
    /// </summary>
    public static void LoadSettingsFromJSON()
    {
        string path = System.IO.Path.Combine(Application.dataPath, Path);
        var fileNamePath = System.IO.Path.Combine(path, string.Format("json{0}.txt", 0));
        var json = File.ReadAllText(fileNamePath);
        Instance.setting = JsonUtility.FromJson<FettyChampSetting>(json);
    }

    private static void DirtyEditor()
    {
    }

}
