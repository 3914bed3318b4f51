using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI text whose text is a key, shown in the current language.
/// </summary>
public class Localize : MonoBehaviour
{
    static internal List<Localize> all = new List<Localize>();

    string key;
    Text uiText;

    /// <summary>
    /// The key; setting it shows its text at once.
    /// </summary>
    internal string text
    {
        get { return key; }
        set
        {
            key = value;
            Up();
        }
    }

    void Awake()
    {
        all.Add(this);
        // Until a key is set, the text written on the UI is the key.
        if (key == null)
            text = GetText().text;
    }

    void OnDestroy()
    {
        all.Remove(this);
    }

    Text GetText()
    {
        if (!uiText)
            uiText = GetComponent<Text>();
        return uiText;
    }

    internal void Up()
    {
        GetText().text = LocalizationManager.me ? LocalizationManager.me.Get(key) : key;
    }
}
