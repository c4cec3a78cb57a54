/*
 * Binds one toggle to either the music or the sound setting, chosen by settingType. Start copies
 * the stored value into the toggle. OnStateChanged writes the toggle's value back and applies the
 * settings.
 */
using UnityEngine;

public class SettingSetter : MonoBehaviour {
    public enum SettingType
    {
        MusicEnabled,
        SoundEnabled
    }

    public UIToggle toggle;
    public SettingType settingType;

    void Start()
    {
        if (toggle)
            toggle.value = settingValue;
    }

    /// <summary>
    /// The getter reads the profile Options, and the setter writes through Settings and then calls
    /// Apply. An unmatched type reads as false and writes nothing, but Apply still runs.
    /// </summary>
    public bool settingValue
    {
        get
        {
            switch (settingType)
            {
                case SettingType.MusicEnabled:
                    return Settings.Instance.profile.Options.MusicEnabled;
                case SettingType.SoundEnabled:
                    return Settings.Instance.profile.Options.SoundEnabled;
                default:
                    return false;
            }
        }
        set
        {
            switch (settingType)
            {
                case SettingType.MusicEnabled:
                    Settings.Instance.musicEnabled = value;
                    break;
                case SettingType.SoundEnabled:
                    Settings.Instance.soundEnabled = value;
                    break;
            }
            Settings.Instance.Apply();
        }
    }

    public void OnStateChanged()
    {
        // Does nothing when no toggle is assigned.
        if (toggle)
            settingValue = toggle.value;
    }
}
