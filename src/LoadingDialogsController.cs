/*
 * Holds loading-screen dialog phrases grouped by a person key. The dictionary is filled once from
 * a CSV text resource or an XML table asset, and callers get back a phrase list or a random phrase
 * for a comics person. Each loader returns early once the dictionary has entries, so the first
 * load stays until Unload clears it. Person keys are matched by prefix because the sources spell
 * them differently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LoadingDialogsController
{
    public const string FILE_NAME = "LoadingScreenDialogsTable";

    private static Dictionary<string, List<string>> dialogs { get; set; }

    public static void LoadDialogFile()
    {
        TextAsset txtFile = ResourcesLoader.Load<TextAsset>(FILE_NAME);
        LoadCSVDialogs(txtFile.text);
    }
    
    public static void LoadFromXml(TextAsset asset)
    {
        if (dialogs != null && dialogs.Count > 0)
        {
            return;
        }
            
        dialogs = new Dictionary<string, List<string>>();

        var xml = Xml2Table.LoadXmlFromAsset(asset);
        // Row 0 is the header, so size counts the data rows and each step reads row index + 1.
        // Column 0 holds the key and column 1 the phrase.
        int size = xml.data.Count - 1;
        var categoryColumn = xml.data[0];
            
        for (int index = 0; index < size; index++)
        {
            string key = xml.data[index + 1][0];
            string value = xml.data[index + 1][1];
            // Repeated keys collect their phrases in one list, in source order.
            if (dialogs.ContainsKey(key))
            {
                dialogs[key].Add(value);
            }
            else
            {
                dialogs.Add(key, new List<string> {value});
            }
        }
    }
    
    public static void LoadCSVDialogs(string text)
    {
        if (dialogs != null && dialogs.Count > 0)
        {
            return;
        }
            
        string[] splits = text.Split(new[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
            
        dialogs = new Dictionary<string, List<string>>();
            
        // Lines are split on newlines with empty ones dropped, and the loop starts at 1 to skip
        // the header line.
        for (int i = 1; i < splits.Length; i++)
        {
            string line = splits[i];
            // Each line is split on semicolons: the first field is the key, the second the phrase,
            // and any later fields are ignored.
            string[] content = line.Split(new[] {';'});
            string key = content[0];
            string value = content[1];
            if (dialogs.ContainsKey(key))
            {
                dialogs[key].Add(value);
            }
            else
            {
                dialogs.Add(key, new List<string> {value});
            }
        }
    }

    /// <summary>
    /// Получим список диалогов по имени перснонажа
    /// </summary>
    /// <param name="person"></param>
    /// <returns></returns>
    public static List<string> GetDialogList(LevelData.Comics.PersonList person)
    {
        List<string> list = new List<string>();

        string personName = GetPersonNameFromDictionary(person);
        if (!string.IsNullOrEmpty(personName))
        {
            // The dictionary's own list is returned, so changes to it affect stored dialogs. An
            // unmatched person gets a new empty list.
            list = dialogs[personName];
        }
        return list;
    }

    /// <summary>
    /// Получим случайный диалог по имени перснонажа
    /// </summary>
    /// <param name="person"></param>
    /// <returns></returns>
    public static string GetRandomDialog(LevelData.Comics.PersonList person)
    {
        var phrase = string.Empty;

        var list = GetDialogList(person);
        if (list.Count > 0)
        {
            // Integer Range excludes its upper bound, so the index always falls inside the list.
            // An empty list leaves the phrase as an empty string.
            int index = UnityEngine.Random.Range(0, list.Count);
            phrase = list[index];
        }

        return phrase;
    }

    /// <summary>
    /// Позволит выбрать имя перснонажа из словаря диалогов, т.к. в разных файлах оно разное
    /// </summary>
    /// <param name="person"></param>
    /// <returns></returns>
    private static string GetPersonNameFromDictionary(LevelData.Comics.PersonList person)
    {
        string name = string.Empty;

        Func<string, bool> checker = null;

        switch (person)
        {
            case LevelData.Comics.PersonList.FettyWap:
                checker = key => key.StartsWith("fetty") || key.StartsWith("fatty");
                break;

            case LevelData.Comics.PersonList.Monty:
                checker = key => key.StartsWith("monty");
                break;

            case LevelData.Comics.PersonList.UNDERGROUND:
                checker = key => key.StartsWith("underground");
                break;
        }

        foreach (var key in dialogs.Keys)
        {
            // Keys are trimmed and lowercased only for matching. The original key is returned so
            // the later dictionary lookup still finds it. If several keys match, the dictionary's
            // enumeration order decides which one wins.
            var trimmedKey = key.Trim().ToLower();

            if (checker(trimmedKey))
            {
                name = key;
                break;
            }
        }
        return name;
    }

    public static void Unload()
    {
        if (dialogs != null)
        {
            dialogs.Clear();
            dialogs = null;
        }
    }
}
