using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text table, loaded from Resources/Translations: a header line "Key" followed by one
/// column per language, then one tab-separated line per key.
/// </summary>
public class Translations
{
    public enum SupportedLanguage
    {
        ChineseSimplified,
        English,
    }

    private static Translations s_instance;

    // Raised on each load, so TranslationReferences look their key up again. 0 is never a loaded table.
    public static int GenerationId { get; private set; }

    public static Translations Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Translations();
                GenerationId++;
            }
            return s_instance;
        }
    }

    private List<string> keys = new List<string>();
    private List<string[]> texts = new List<string[]>();
    private Dictionary<string, int> indices = new Dictionary<string, int>();
    private int[] columnForLanguage;

    private Translations()
    {
        TextAsset table = Resources.Load<TextAsset>("Translations");
        string[] lines = table.text.Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split('\t');
        columnForLanguage = new int[Enum.GetValues(typeof(SupportedLanguage)).Length];
        for (int i = 1; i < header.Length; ++i)
        {
            columnForLanguage[(int)Enum.Parse(typeof(SupportedLanguage), header[i])] = i;
        }
        for (int i = 1; i < lines.Length; ++i)
        {
            string[] row = lines[i].TrimEnd('\r').Split('\t');
            if (row[0].Length > 0)
            {
                Add(row[0], row);
            }
        }
    }

    private int Add(string key, string[] row)
    {
        indices[key] = keys.Count;
        keys.Add(key);
        texts.Add(row);
        return keys.Count - 1;
    }

    public int NumTranslations { get { return keys.Count; } }

    public string GetTranslationKey(int index)
    {
        return keys[index];
    }

    /// <summary>
    /// True when the key has its text in the language the game shows.
    /// </summary>
    public bool IsTranslated(int index)
    {
        return GetText(index, SupportedLanguage.ChineseSimplified).Length > 0;
    }

    /// <summary>
    /// -1 for an unknown key, unless allowCreation adds it as an untranslated entry.
    /// </summary>
    public int GetTranslationIndex(string key, bool allowCreation)
    {
        int index;
        if (indices.TryGetValue(key, out index))
        {
            return index;
        }
        return allowCreation ? Add(key, new[] { key }) : -1;
    }

    /// <summary>
    /// An untranslated text falls back to English, then to the key; an unknown index gives "".
    /// </summary>
    public string GetTranslation(int index, SupportedLanguage lang)
    {
        if (index < 0 || index >= keys.Count)
        {
            return string.Empty;
        }
        string text = GetText(index, lang);
        if (text.Length == 0)
        {
            text = GetText(index, SupportedLanguage.English);
        }
        return text.Length > 0 ? text : keys[index];
    }

    private string GetText(int index, SupportedLanguage lang)
    {
        int column = columnForLanguage[(int)lang];
        string[] row = texts[index];
        return column > 0 && column < row.Length ? row[column] : string.Empty;
    }
}
