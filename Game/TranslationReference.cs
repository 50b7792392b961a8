using System;
using UnityEngine;

[Serializable]
public class TranslationReference : ISerializationCallbackReceiver
{
    /// <summary>
    /// Shared instance with a null key, so its StringIndex is always -1.
    /// </summary>
    public static TranslationReference Empty = new TranslationReference();

    [SerializeField] private string key;

    /// <summary>
    /// Zero means the index has not been resolved yet; it is compared with
    /// Translations.GenerationId to detect a stale cache.
    /// </summary>
    private int generationId;
    private int stringIndex;

    /// <summary>
    /// Not serialized, so instances loaded by Unity look keys up with creation disabled.
    /// </summary>
    private bool allowCreation;

    public TranslationReference()
    {
    }

    public TranslationReference(string key, bool allowCreation = false)
    {
        this.key = key;
        this.allowCreation = allowCreation;
    }

    public string Key => key;

    public int StringIndex
    {
        get
        {
            if (string.IsNullOrEmpty(key))
            {
                stringIndex = -1;
            }
            else if (generationId == 0 || generationId != Translations.GenerationId)
            {
                generationId = Translations.GenerationId;
                stringIndex = Translations.Instance.GetTranslationIndex(key, allowCreation);
            }

            return stringIndex;
        }
    }

    public string Translation
    {
        // Always reads the ChineseSimplified text.
        get { return Translations.Instance.GetTranslation(StringIndex, Translations.SupportedLanguage.ChineseSimplified); }   
    }
    
    public string GetTranslationForLanguage(Translations.SupportedLanguage lang)
    {
        return Translations.Instance.GetTranslation(StringIndex, lang);
    }

    public string Formated(params object[] args)
    {
        // The translation itself is the format string.
        return string.Format(Translation, args);
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // Forces the next StringIndex read to look up the freshly loaded key.
        generationId = 0;
    }
}
