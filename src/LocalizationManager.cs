using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in every language, read from a tab-separated data file: the first line is
/// "key" followed by the language codes, each further line a key followed by its text in those
/// languages.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    static internal LocalizationManager me;

    public TextAsset data;

    string[] languages = new string[0];
    Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

    void Awake()
    {
        me = this;
        Read();
    }

    void OnDestroy()
    {
        if (me == this)
            me = null;
    }

    void Read()
    {
        if (data == null)
            return;
        string[] lines = data.text.Replace("\r", string.Empty).Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
                continue;
            string[] cells = lines[i].Split('\t');
            string[] rest = new string[cells.Length - 1];
            System.Array.Copy(cells, 1, rest, 0, rest.Length);
            if (i == 0)
                languages = rest;
            else
                texts[cells[0]] = rest;
        }
    }

    internal string[] GetLanguages()
    {
        return languages;
    }

    /// <summary>
    /// The text of key in the current language; the key itself when the data has no entry.
    /// </summary>
    internal string Get(string key)
    {
        string[] row;
        if (key == null || !texts.TryGetValue(key, out row))
            return key;
        string lang = SettingsValues.me != null ? SettingsValues.me.user.language.GetValue() : string.Empty;
        int index = System.Array.IndexOf(languages, lang);
        if (index < 0)
            index = 0;
        return index < row.Length && row[index].Length > 0 ? row[index] : key;
    }

    /// <summary>
    /// Shows every Localize again in the current language.
    /// </summary>
    internal void UpCurrent()
    {
        for (int i = 0; i < Localize.all.Count; i++)
            Localize.all[i].Up();
    }
}
