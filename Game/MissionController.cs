using UnityEngine;

/// <summary>
/// The active mission's progress: the count of its actions so far, kept in the saved item
/// "missionValue", and the mission's name saved under "currentMissionID" while it is active, so
/// that both survive a restart.
/// </summary>
public class MissionController
{
    public MissionInfo mission;

    InventoryItem Value
    {
        get { return Inventory.Instance.GetItem("missionValue"); }
    }

    public int Target
    {
        get { return mission.target; }
    }

    public int Reward
    {
        get { return mission.reward; }
    }

    /// <summary>
    /// The saved active mission, resumed with its saved progress.
    /// </summary>
    public void Load(MissionInfo info)
    {
        mission = info;
        Debug.Log("Mission " + mission.name + " resumed: " + Value.Value + "/" + Target);
    }

    /// <summary>
    /// A new mission, not active yet: the progress saved for the current one is left alone.
    /// </summary>
    public void Prepare(MissionInfo info)
    {
        mission = info;
    }

    public void Activate()
    {
        Value.Value = 0;
        Inventory.Instance.GetString("currentMissionID").Value = mission.name;
        Debug.Log("New mission " + mission.name + ": " + mission.action + " 0/" + Target);
    }

    public bool IsComplete()
    {
        return Value.Value >= Target;
    }

    /// <summary>
    /// Counts an action of the mission's type (one, or delta when one is given). True when it
    /// counted.
    /// </summary>
    public bool OnAction(MissionInfo.ActionType type, float delta, string tag)
    {
        if (type != mission.action || (Utils.IsNotNullOrEmpty(mission.tag) && mission.tag != tag))
        {
            return false;
        }
        Value.Value += delta > 0 ? Mathf.RoundToInt(delta) : 1;
        Debug.Log("Mission " + mission.name + ": " + Value.Value + "/" + Target);
        return true;
    }

    public void OnFall()
    {
        if (mission.inOneGame)
        {
            Value.Value = 0;
        }
    }

    /// <summary>
    /// The mission is no longer active: nothing is restored on the next start.
    /// </summary>
    public void Destroy()
    {
        Inventory.Instance.GetString("currentMissionID").Value = "";
    }
}
