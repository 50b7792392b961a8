using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The badges a character can wear, each a name and a prefab. Loaded from the Resources asset
/// "Valdedor/Config/CharacterBadgeProperty" on first access.
/// </summary>
public class CharacterBadgeProperty : ScriptableObject
{
    [Serializable]
    public class BadgeInfo
    {
        public string name;
        public GameObject prefab;
    }

    private static CharacterBadgeProperty instance;

    public static CharacterBadgeProperty Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<CharacterBadgeProperty>("Valdedor/Config/CharacterBadgeProperty");
            }
            return instance;
        }
    }

    public List<BadgeInfo> badges = new List<BadgeInfo>();
}
