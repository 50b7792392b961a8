using System;

/// <summary>
/// One reward of a shop pack: what it grants (rewardId, e.g. "coin", "c_&lt;character&gt;",
/// "revivecount", "map_1", "b_&lt;badge&gt;"), how many, and its kind for the preview ("Clothes",
/// "Medal").
/// </summary>
[Serializable]
public class Yodo1ShopRewardInfo
{
    public string rewardId;
    public string rewardTypeStr;
    public int count;
}
