using System;
using UnityEngine;
using Xunit;
using static TestRun;

// The screens' rules that their own tests do not reach: the prize machine's daily
// launch cap, the activity's plays of a day, and its world on the world select once it is over.
public class ScreenRulesTests
{
    // The date of the last check under the three keys of Yodo1Control.isNewDay is put back a day.
    static void LastSeenYesterday(string yearKey, string monthKey, string dayKey)
    {
        DateTime yesterday = UnbiasedTime.Now.AddDays(-1);
        PlayerPrefs.SetInt(yearKey, yesterday.Year);
        PlayerPrefs.SetInt(monthKey, yesterday.Month);
        PlayerPrefs.SetInt(dayKey, yesterday.Day);
    }

    // A start of the game on the given save file, on the world select, at the activity's world.
    static Game StartAtActivityWorld(string saveFile, Action beforeStart = null)
    {
        Reset(saveFile);
        Inventory.Instance.SelectedWorldType.Value = (int)WorldType.Yodo1Activity;
        Game game = HostScene.Build();
        if (beforeStart != null)
        {
            beforeStart();
        }
        game.IsInWorldSelect = true;
        HostCommands.Run("frames 40");
        return game;
    }

    static InventoryItem LaunchesToday()
    {
        return Yodo1UIManager.Instance.Yodo1LauncherCount;
    }

    [Fact]
    public void AtTheDailyLaunchCapABuyIsRefusedWithCoinsToSpareAndANewDayStartsTheCountAgain()
    {
        string save = NewSaveFile();
        Game game = NewRun(save);
        CharacterLauncherMachine machine = game.launcherMachine;
        LaunchesToday().Value = Yodo1UIManager.Instance.maxLauncherCount - 1;
        Inventory.Instance.Coins.Value = 500;
        HostCommands.Run("click WinAPrizeButton");
        HostCommands.Run("frames 60");

        // The free launch is the day's last one.
        HostCommands.Run("click LauncherAdButton");
        for (int i = 0; i < 1200 && machine.hasStartedLaunch; i++)
        {
            HostScene.Step();
        }
        HostCommands.Run("frames 90");
        Assert.Equal(Yodo1UIManager.Instance.maxLauncherCount, LaunchesToday().Value);
        Assert.False(machine.purchaseButtons[1].interactable);
        machine.PurchaseLaunch();
        Assert.False(machine.hasStartedLaunch);
        Assert.Equal(500, Inventory.Instance.Coins.Value);

        // The same day, a new start keeps the count; the next day, the machine counts from 0.
        game = NewRun(save);
        HostCommands.Run("click WinAPrizeButton");
        HostCommands.Run("frames 60");
        Assert.False(game.launcherMachine.purchaseButtons[0].interactable);
        LastSeenYesterday("Yodo1LauncherYear", "Yodo1LauncherMonth", "Yodo1LauncherDay");
        game = NewRun(save);
        Assert.Equal(0, LaunchesToday().Value);
        HostCommands.Run("click WinAPrizeButton");
        HostCommands.Run("frames 60");
        HostCommands.Run("click LauncherBuyButton");
        Assert.Equal(400, Inventory.Instance.Coins.Value);
    }

    [Fact]
    public void WithNoPlaysLeftTheActivityWorldCannotBePlayedUntilTheNextDayGivesThePlaysAgain()
    {
        string save = NewSaveFile();
        Game game = StartAtActivityWorld(save);
        Inventory.Instance.Yodo1ActivityPlayCounts.Value = 0;
        HostCommands.Run("frames 2");
        Assert.False(GameObject.Find("PlayButton").GetComponent<MeshButton>().interactable);
        game.worldSelectMenu.AcceptWorld();
        HostCommands.Run("frames 2");
        Assert.Same(game, Game.Instance);
        Assert.True(game.IsInWorldSelect);
        Assert.Equal(0, Inventory.Instance.Yodo1ActivityPlayCounts.Value);

        // The same day, a new start gives no plays; the next day's start gives the day's plays.
        StartAtActivityWorld(save);
        Assert.Equal(0, Inventory.Instance.Yodo1ActivityPlayCounts.Value);
        LastSeenYesterday("ActivityYesr", "ActivityMonth", "ActivityDay");
        game = StartAtActivityWorld(save);
        Assert.Equal(game.yodo1Control.activityPlayCount, Inventory.Instance.Yodo1ActivityPlayCounts.Value);
        HostCommands.Run("click PlayButton");
        HostCommands.Run("frames 2");
        Assert.True(Game.Instance.IsInGameplay);
        Assert.Equal(game.yodo1Control.activityPlayCount - 1, Inventory.Instance.Yodo1ActivityPlayCounts.Value);
    }

    [Fact]
    public void OnceTheActivityIsOverItsSavedWorldFallsBackToSummerAndIsNoLongerListed()
    {
        Game game = StartAtActivityWorld(NewSaveFile(), () =>
            Game.Instance.yodo1Control.activityEndTime = UnbiasedTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal((int)WorldType.Summer, game.worldSelectMenu.currentSelectedWorld);
        Assert.Equal("1 / 6", GameObject.Find("WorldCounter").GetComponent<FontRenderer>().ActualText);
    }
}
