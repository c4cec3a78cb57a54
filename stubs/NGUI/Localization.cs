// Stand-in for NGUI's Localization: the one instance, its language (a "key = value" text asset of that name when the game ships one) and Get(key).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization shared;

    readonly Dictionary<string, string> values = new Dictionary<string, string>();
    string language;

    // The scene's Localization, or a new one kept across scenes.
    public static Localization instance
    {
        get
        {
            if (shared == null)
            {
                shared = FindObjectOfType<Localization>();
                if (shared == null)
                {
                    var go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    shared = go.AddComponent<Localization>();
                }
            }
            return shared;
        }
    }

    public string currentLanguage
    {
        get { return language; }
        set
        {
            if (language == value)
                return;
            language = value;
            values.Clear();
            TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load<TextAsset>(value);
            if (asset != null)
                foreach (string line in asset.text.Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
            foreach (UIRoot root in FindObjectsOfType<UIRoot>())
                root.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    // The value for the key in the current language, or the key itself.
    public string Get(string key)
    {
        string v;
        return key != null && values.TryGetValue(key, out v) ? v : key;
    }
}
