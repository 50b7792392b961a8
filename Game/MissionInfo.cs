using UnityEngine;

/// <summary>
/// One mission of the game (an asset under Resources/Missions): the action it counts, how many
/// make it complete, its coin reward, how often it is picked and in which worlds.
/// </summary>
public class MissionInfo : ScriptableObject
{
    public enum ActionType
    {
        Step,
    }

    public ActionType action;
    // Only actions reported with this tag count; an empty tag counts every action of the type.
    public string tag = "";
    public int target = 1;
    public int reward;
    // A fall resets the progress, so the target has to be reached within one run.
    public bool inOneGame;
    // Weight in the random pick; 0 is never picked (the tutorials).
    public float chance = 1;
    // Bit 1 << world type set for each world the mission is not offered in.
    public int exludeWorld;
    public WorldType world = WorldType.AllWorlds;
    public bool showIncrementFootEffect;
}
