/*
 * Keeps one mission system object that loads every MissionInfo asset, restores the saved current
 * mission, and picks, activates, advances and ends missions. FindNewMission returns tutorial
 * missions in order, then makes a weighted random pick among eligible missions. ActivateMission
 * pushes the pick onto a five-slot history and records each world's starting distance. Progress
 * arrives through OnAction, which counts updates and, on completion, shows the reward and discards
 * the controller. The inventory strings prevMission0..4 drive both the tutorial order and the
 * no-repeat rule.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission : MonoBehaviour
{
    public const int PrevMissionCount = 5;

    public GameObject incrementPrefab;

    protected MissionController controller;

    protected int lastMissionUpdateIndex;
    public int LastMissionUpdateIndex
    {
        get { return lastMissionUpdateIndex; }
    }

    protected List<MissionInfo> missionInfo = new List<MissionInfo>();

    private static Mission s_instance;

    /// <summary>
    /// Lazily instantiates the prefab under the game's root transform; Awake also assigns the
    /// instance, so a copy created another way takes over.
    /// </summary>
    public static Mission Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Instantiate(Resources.Load<GameObject>("Missions/MissionSystem"), Game.Instance.rootTransform).GetComponent<Mission>();
            }
            return s_instance;
        }
    }

    private static MissionFormatProvider s_formatProvider;

    public static MissionFormatProvider FormatProvider
    {
        get
        {
            return s_formatProvider ?? (s_formatProvider = new MissionFormatProvider());
        }
    }

    /// <summary>
    /// If the saved mission ID matches no loaded asset, the system starts with no active mission.
    /// </summary>
    public void Awake()
    {
        s_instance = this;
        missionInfo.AddRange(Resources.LoadAll<MissionInfo>("Missions"));

        string currentMissionID = Inventory.Instance.GetString("currentMissionID").Value;
        MissionInfo mi = missionInfo.Find(x => x.name.Equals(currentMissionID));
        if (mi != null)
        {
            controller = new MissionController();
            controller.Load(mi);
        }
    }

    public MissionController ActiveMission
    {
        get { return controller; }
    }

    public bool HasActiveMission
    {
        get { return controller != null; }
    }

    /// <summary>
    /// The weighted pick subtracts each chance until the value goes negative. With chances 1 and 3
    /// (sum 4) and value 2.5: 2.5 - 1 = 1.5, then 1.5 - 3 &lt; 0 picks the second. With no eligible
    /// mission the sum is 0 and the result is null.
    /// </summary>
    public MissionController FindNewMission()
    {
        MissionInfo mi = GetTutorialMission();
        if (mi != null)
        {
            MissionController newController = new MissionController();
            newController.Prepare(mi);
            return newController;
        }
        List<MissionInfo> available = new List<MissionInfo>();
        float sum = 0;
        for (int i = 0; i < missionInfo.Count; i++)
        {
            if (IsAvailable(i) && missionInfo[i].chance > 0)
            {
                available.Add(missionInfo[i]);
                sum += missionInfo[i].chance;
            }
        }
        float value = Random.value * sum;
        for (int i = 0; i < available.Count; i++)
        {
            value -= available[i].chance;
            if (value < 0)
            {
                MissionController newController = new MissionController();
                newController.Prepare(available[i]);
                return newController;
            }
        }
        return null;
    }

    public void ActivateMission(MissionController mc)
    {
        controller = mc;
        string prev = controller.mission.name;
        // Shifts the history down one slot: slot 0 gets the new mission and the oldest of the five
        // drops out.
        for (int i = 0; i < PrevMissionCount; i++)
        {
            SavedString prevMission = Inventory.Instance.GetString("prevMission" + i);
            string temp = prevMission.Value;
            prevMission.Value = prev;
            prev = temp;
        }
        controller.Activate();
        lastMissionUpdateIndex = 0;
        // The selected world starts counting from the player's current position; every other world
        // starts from its last checkpoint.
        for (int i = 0; i < World.worldsLength; i++)
        {
            if (i == (int)Inventory.Instance.SelectedWorldType)
            {
                World.worlds[i].MissionDistance.Value = Game.Instance.GetDistanceForWorldPosition(BiPed.InstancePos.z);
            }
            else
            {
                World.worlds[i].MissionDistance.Value = World.worlds[i].LastCheckpointDistance;
            }
        }
    }

    /// <summary>
    /// A mission is excluded if it was among the last five played, or if the current world's bit is
    /// set in exludeWorld (world type 2 tests bit value 4). A world-specific mission must also
    /// match the current world.
    /// </summary>
    protected bool IsAvailable(int index)
    {
        for (int i = 0; i < PrevMissionCount; i++)
        {
            if (Inventory.Instance.GetString("prevMission" + i).Value.Equals(missionInfo[index].name))
            {
                return false;
            }
        }
        if (((1 << (int)World.Instance.worldType) & missionInfo[index].exludeWorld) != 0)
        {
            return false;
        }
        if (missionInfo[index].world != WorldType.AllWorlds && missionInfo[index].world != WorldType.RandomWorld)
        {
            return World.Instance.worldType == missionInfo[index].world;
        }
        return true;
    }

    public MissionInfo[] tutorialMissions;

    /// <summary>
    /// Tutorial i is returned while history slot i is empty, so each activation through
    /// ActivateMission advances to the next tutorial.
    /// </summary>
    public MissionInfo GetTutorialMission()
    {
        for (int i = 0; i < tutorialMissions.Length; i++)
        {
            if (Utils.IsNullOrEmpty(Inventory.Instance.GetString("prevMission" + i).Value))
            {
                return tutorialMissions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A true result from the controller means progress; lastMissionUpdateIndex rises so displays
    /// can detect the change. Completion shows the reward, flags the game, sends an analytics event
    /// and drops the controller.
    /// </summary>
    public void OnAction(MissionInfo.ActionType type, float delta = 0, string tag = "")
    {
        if (HasActiveMission && !controller.IsComplete())
        {
            if (controller.OnAction(type, delta, tag))
            {
                if (controller.mission.showIncrementFootEffect)
                {
                    Instantiate(incrementPrefab, BiPed.Instance.inFrontFoot.solePos, Quaternion.identity);
                }
                lastMissionUpdateIndex++;

                if (controller.IsComplete())
                {
                    Debug.Log("MISSION COMPLETE!");
                    int reward = controller.Reward;

                    Game.Instance.missionDisplay.TriggerCompleted(reward);

                    Game.Instance.thisGame.missionCompleted = true;

                    Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Missions, new Dictionary<string, string>() { { "Complete", "1" } });
                    controller.Destroy();
                    controller = null;
                }
            }
        }
    }

    public void OnFall()
    {
        if (HasActiveMission)
        {
            controller.OnFall();
        }
    }

    /// <summary>
    /// Sets the inventory's missionValue to the target and shows the reward, but does not set
    /// missionCompleted or send the analytics event.
    /// </summary>
    public void ForceComplete()
    {
        if (HasActiveMission)
        {
            Inventory.Instance.GetItem("missionValue").Value = controller.Target;
            Game.Instance.missionDisplay.TriggerCompleted(controller.Reward);

            controller.Destroy();
            controller = null;
        }
    }

    /// <summary>
    /// Discards the mission with no reward; the history keeps it, so it stays excluded for the next
    /// five picks.
    /// </summary>
    public void CancelActiveMission()
    {
        if (ActiveMission != null)
        {
            controller.Destroy();
            controller = null;
        }
    }
}
