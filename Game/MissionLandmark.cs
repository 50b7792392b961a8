using UnityEngine;

/// <summary>
/// A place in the level that missions can name by its tag.
/// </summary>
public class MissionLandmark : MonoBehaviour
{
    public string missionTag;

    public void Setup(string tag)
    {
        missionTag = tag;
    }
}
