using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static TestRun;

// The timed activity and its ads, in the host's scene.
public class ActivityTests
{
    static void NewRun()
    {
        Reset(NewSaveFile());
        HostScene.Build();
        HostCommands.Run("frames 1");
    }

    static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    [Fact]
    public void ActivityRunOutOfStepsReviveByAdEndPanelAndReplay()
    {
        // The player loop logs a script's exception and goes on: the run must log none.
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        NewRun();
        InventoryItem plays = Inventory.Instance.Yodo1ActivityPlayCounts;
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;

        // On the world select, six taps on the right go to the activity's world; play. The last run
        // had the time mission.
        activity.prevMissionIndex = 1;
        Game.Instance.IsInWorldSelect = true;
        HostCommands.Run("frames 40");
        for (int i = 0; i < 6; i++)
        {
            HostCommands.Run("down 0.9 0.5");
            HostCommands.Run("up");
            HostCommands.Run("frames 40");
        }
        HostCommands.Run("click PlayButton");
        HostCommands.Run("frames 2");
        Assert.Equal(Yodo1ChallengeMissionInfo.ActionType.Step, activity.currentMissionInfo.action);
        int target = activity.currentMissionInfo.stepsTarget;
        Assert.InRange(target, 50, 80);
        Assert.Equal("走" + target + "步", Yodo1NewWorldEntrance.ActiveInstance.title.ActualText);

        // The last step of the budget ends the run; the revive menu offers an ad.
        activity.stepsCount = target - 1;
        WalkOneStep();
        Assert.True(Game.Instance.HasPlayerDied);
        HostCommands.Run("click WatchAdForRevive");
        HostCommands.Run("frames 2");
        Assert.False(Game.Instance.HasPlayerDied);
        Assert.Equal(100 - target, activity.getCurrentStepCount());

        // Out again, with presents: no second revive; the end panel shows the fail, the presents
        // without a win's reward, and replay while plays are left.
        activity.presentCount = 3;
        activity.stepsCount = 100;
        HostCommands.Run("frames 2");
        Assert.True(Game.Instance.HasPlayerDied);
        Assert.False(Shown("WatchAdForRevive"));
        Assert.True(Shown("TitleFail"));
        Assert.False(Shown("TitleWin"));
        Assert.Equal("+3", GameObject.Find("PresentCount").GetComponent<FontRenderer>().ActualText);
        Assert.True(GameObject.Find("Replay").GetComponent<MeshButton>().interactable);

        // Replay: a new run with the other mission, one play fewer; with none left, replay is off.
        HostCommands.Run("click Replay");
        HostCommands.Run("frames 2");
        Assert.Equal(1, plays.Value);
        Assert.Equal(Yodo1ChallengeMissionInfo.ActionType.Time, activity.currentMissionInfo.action);
        Assert.False(Game.Instance.HasPlayerDied);
        plays.Value = 0;
        activity.fixedFrameCount = activity.getCurrentSecTarget() * 6;
        HostCommands.Run("frames 2");
        Assert.True(Game.Instance.HasPlayerDied);
        HostCommands.Run("frames 40");
        HostCommands.Run("click SkipRevive");
        HostCommands.Run("frames 2");
        Assert.False(GameObject.Find("Replay").GetComponent<MeshButton>().interactable);
        Console.SetOut(output);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void AStepRunReachingItsGoalWithinBudgetIsWonWithPresentsThatTheAdDoubles()
    {
        Reset(NewSaveFile());
        Inventory.Instance.SelectedWorldType.Value = (int)WorldType.Yodo1Activity;
        HostScene.Build().IsInWorldSelect = true;
        HostCommands.Run("frames 40");
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
        activity.prevMissionIndex = 1;
        HostCommands.Run("click PlayButton");
        HostCommands.Run("frames 2");

        // The goal is the first checkpoint, at the second chunk.
        StepPastCheckpointAfter(10f);
        Assert.True(activity.isWon);
        HostCommands.Run("frames 2");
        // The clock holds on the end panel.
        int clock = activity.fixedFrameCount;
        HostCommands.Run("frames 60");
        Assert.Equal(clock, activity.fixedFrameCount);
        Assert.False(Shown("WatchAdForRevive"));
        Assert.True(Shown("TitleWin"));
        Assert.True(Shown("Yodo1MissionDisplay(Clone)"));
        // The reward base (120) less the steps used, then doubled by the ad.
        FontRenderer presents = GameObject.Find("PresentCount").GetComponent<FontRenderer>();
        Assert.Equal("+" + (120 - activity.stepsCount), presents.ActualText);
        HostCommands.Run("click WatchAdForDouble");
        Assert.Equal("+" + 2 * (120 - activity.stepsCount), presents.ActualText);
    }

    [Fact]
    public void RewardedVideoThroughTheUnityPluginProvider()
    {
        NewRun();
        List<string> events = new List<string>();
        Assert.True(SteppyAds.IsIncentivisedAvailable());
        Assert.True(SteppyAds.ShowIncentivised((state, tag) => events.Add(state + " " + tag)));
        Assert.Contains("AdEventFinish Valdedor_UnityPlugin", events);
        Assert.False(new AdProvider_AppLovin().IsIncentivisedAvailable());
        Assert.False(new AdProvider_HeyZap().IsIncentivisedAvailable());

        // The activity's ad for plays gives the day's plays again.
        Inventory.Instance.Yodo1ActivityPlayCounts.Value = 0;
        Yodo1AdManager.instance.showVideo("ADPOSITION_ACTIVITY_PLAYCOUNT");
        Assert.Equal(3, Inventory.Instance.Yodo1ActivityPlayCounts.Value);
    }
}
