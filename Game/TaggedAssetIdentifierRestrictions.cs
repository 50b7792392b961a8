using UnityEngine;

/// <summary>
/// Makes every asset spawned under this object with one of these tags share one identifier: the
/// forced one, or else the first one picked.
/// </summary>
public class TaggedAssetIdentifierRestrictions : MonoBehaviour
{
    [System.Serializable]
    public class TagRestriction
    {
        public string tag;
        // 0: whichever identifier the first spawn has.
        public int forceAlwaysToBeThisIdentifier;
    }

    public TagRestriction[] ensureIdentifiersAreSameForTags = new TagRestriction[0];
}
