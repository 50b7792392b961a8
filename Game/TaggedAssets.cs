using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every tagged asset the level can spawn, and the search for those fitting a loader's tags and
/// the tag restrictions in force.
/// </summary>
public class TaggedAssets : MonoBehaviour
{
    public class PotentialTagMatches
    {
        public List<TaggedAsset> assets = new List<TaggedAsset>();

        /// <summary>
        /// The match at randomness (0..1) along the list, or null when nothing matched.
        /// </summary>
        public TaggedAsset PickRandom(float randomness)
        {
            if (assets.Count == 0)
            {
                return null;
            }
            return assets[Mathf.Clamp((int)(randomness * assets.Count), 0, assets.Count - 1)];
        }
    }

    public static TaggedAssets Instance { get; private set; }

    public TaggedAsset[] assets = new TaggedAsset[0];

    void Awake()
    {
        Instance = this;
    }

    public TaggedAsset FindAssetMatchingTag(float randomness, string tag, RestrictedTagIdentifiers restrictions)
    {
        PotentialTagMatches matches = null;
        GeneratePotentialMatches(new[] { tag }, ref matches, restrictions);
        return matches.PickRandom(randomness);
    }

    /// <summary>
    /// Fills matches (made when null) with the assets that carry one of the tags and whose every
    /// tag fits the restrictions (none when null).
    /// </summary>
    public void GeneratePotentialMatches(string[] tags, ref PotentialTagMatches matches, RestrictedTagIdentifiers restrictions)
    {
        if (matches == null)
        {
            matches = new PotentialTagMatches();
        }
        matches.assets.Clear();
        foreach (TaggedAsset asset in assets)
        {
            bool hasTag = false;
            bool allowed = true;
            foreach (TaggedAsset.Tag tag in asset.tags)
            {
                hasTag |= System.Array.IndexOf(tags, tag.tag) >= 0;
                allowed &= restrictions == null || restrictions.Allows(tag.tag, tag.identifier);
            }
            if (hasTag && allowed)
            {
                matches.assets.Add(asset);
            }
        }
    }
}
