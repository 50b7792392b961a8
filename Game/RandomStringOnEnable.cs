/*
 * On enable, picks a random translation key that has the configured prefix and is translated, and
 * sets it on the first FontRenderer found on this object or its children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomStringOnEnable : MonoBehaviour {

    public string[] phrases;
    public string keyMustStartWith = "CharacterUpsell_";

	void Start () 
    {
	
	}

    void OnEnable() 
    {
        FontRenderer fontRenderer = GetComponentInChildren<FontRenderer>();
        List<string> availableKeys = new List<string>();
        var translations = Translations.Instance;
        for (int i = 0; i < translations.NumTranslations; ++i)
        {
            string key = translations.GetTranslationKey(i);
            // Untranslated keys are left out of the pick.
            if (key.StartsWith(keyMustStartWith) && translations.IsTranslated(i))
            {
                availableKeys.Add(key);
            }
        }

        // Integer Range excludes the upper bound, so three keys give index 0, 1 or 2; an empty
        // list gives 0.
        int index = UnityEngine.Random.Range(0, availableKeys.Count);
        fontRenderer.translationKey = new TranslationReference(Utils.GetElementOrDefault(availableKeys, index));
    }

}
