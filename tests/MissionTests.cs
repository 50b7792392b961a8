using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestRun;

// The missions, in the host's scene: tutorials first, steps counted, the reward shown, the
// mission kept over a restart, then weighted picks that skip the last five and excluded worlds.
public class MissionTests
{
    static void WalkOneStep()
    {
        HostCommands.Run("down 0.5 0.5");
        HostCommands.Run("frames 8");
        HostCommands.Run("up");
        HostCommands.Run("frames 30");
    }

    [Fact]
    public void TutorialsFirstStepsCompleteItTheActiveOneIsRestoredThenWeightedPicks()
    {
        string save = NewSaveFile();
        Game game = NewRun(save);
        Assert.Equal("TutorialSteps", Mission.Instance.ActiveMission.mission.name);
        // Short steps land anywhere: the first chunk's cracks are filled, so none kills.
        for (Crack crack = Ground.MainPlayerInstance.firstCrack; crack != null; crack = crack.nextCrack)
        {
            crack.crackType = Crack.CrackType.FILLED;
        }
        for (int i = 0; i < 8 && Mission.Instance.HasActiveMission; i++)
        {
            WalkOneStep();
        }
        Assert.False(Mission.Instance.HasActiveMission);
        Assert.True(game.thisGame.missionCompleted);
        // The reward comes on top of the coins the walk collected.
        Assert.Equal(10 + game.thisGame.coinsCollected, Inventory.Instance.Coins.Value);
        Assert.True(GameObject.Find("MissionReward") != null);

        // The next run gets the second tutorial; a run ended with it active keeps it and its count.
        NewRun(save);
        WalkOneStep();
        NewRun(save);
        Assert.Equal("TutorialStepsInOneGame", Mission.Instance.ActiveMission.mission.name);
        Assert.Equal(1, Inventory.Instance.GetItem("missionValue").Value);

        List<string> history = new List<string> { "TutorialSteps", "TutorialStepsInOneGame" };
        for (int run = 0; run < 8; run++)
        {
            Mission.Instance.ForceComplete();
            NewRun(save);
            string picked = Mission.Instance.ActiveMission.mission.name;
            Assert.DoesNotContain(picked, history.GetRange(Math.Max(0, history.Count - Mission.PrevMissionCount), Math.Min(history.Count, Mission.PrevMissionCount)));
            Assert.DoesNotContain("World", picked);
            history.Add(picked);
        }
    }
}
