/*
 * Tests check what survives a fresh start on the same save file, translation lookup, a run's coin
 * and checkpoint stats and their reset on reload, the remote time scale, and screen-size
 * listeners. Each test starts the game through TestRun on a new temporary save file. The first and
 * third tests restart on the same file to see stored values come back.
 */
using System;
using UnityEngine;
using Xunit;
using static TestRun;

// Saves, translations, a run's stats, remote settings and screen changes, through Game in the host's scene.
public class StartTests
{
    [Fact]
    public void SavedValuesComeBackInTheNextRun()
    {
        string save = NewSaveFile();
        NewRun(save);
        Inventory inventory = Inventory.Instance;
        inventory.Coins.Value = 250;
        // Any non-zero value is true: setting true keeps a stored value, false clears it.
        inventory.Coins.Bool = true;
        inventory.Games.Value = 5;
        inventory.Games.Bool = false;
        inventory.BeFemale.Bool = true;
        // SetMax returns the stored value after the update: 5 first, then max(5, 3) = 5.
        Assert.Equal(5, inventory.GetItem("BestScore").SetMax(5));
        Assert.Equal(5, inventory.GetItem("BestScore").SetMax(3));
        SavedDate gift = new SavedDate { name = "TimeOfNextGift" };
        Assert.False(gift.HasBeenPassed);
        gift.TimeUntil = TimeSpan.FromHours(1);
        // The range allows for time passing between setting and reading.
        Assert.InRange(gift.TimeUntil.TotalMinutes, 59.9, 60);
        Assert.False(gift.HasBeenPassed);
        // Setting TimeSince puts the date a minute in the past, so it has been passed.
        gift.TimeSince = TimeSpan.FromMinutes(1);
        Assert.InRange(gift.TimeSince.TotalSeconds, 60, 60.1);
        Assert.True(gift.HasBeenPassed);

        // A different save file shares nothing: coins start at 0.
        NewRun(NewSaveFile());
        Assert.Equal(0, Inventory.Instance.Coins.Value);

        NewRun(save);
        Assert.Equal(250, (int)Inventory.Instance.Coins);
        Assert.Equal(0, Inventory.Instance.Games.Value);
        Assert.True(Inventory.Instance.BeFemale.Bool);
        Assert.Equal(5, Inventory.Instance.GetItem("BestScore").Value);
        // A new SavedDate with the same name reads the stored date back.
        Assert.True(new SavedDate { name = "TimeOfNextGift" }.HasBeenPassed);
    }

    [Fact]
    public void KeysGiveChineseTextEnglishOnRequestAndUnknownKeysTheFallback()
    {
        NewRun(NewSaveFile());
        Assert.Equal("剩余{0}天", new TranslationReference("LeftDays").Translation);
        Assert.Equal("{0} days left", Strings.LeftDays.GetTranslationForLanguage(Translations.SupportedLanguage.English));
        // Formated fills {0} in the default-language text.
        Assert.Equal("剩余3天", Strings.LeftDays.Formated(3));
        Assert.Equal("", new TranslationReference("NoSuchKey").Translation);
    }

    [Fact]
    public void ACoinAndACheckpointWalkedOverCountAndReplayResetsTheRunsStats()
    {
        string save = NewSaveFile();
        Game game = NewRun(save);
        PerGameStats played = game.thisGame;
        // Summer's third chunk starts with a checkpoint whose paver holds a coin.
        Crack checkpoint = StepPastCheckpointAfter(20f);
        Assert.False(checkpoint.hasCoin);
        // Walking over the coin counts it in both the run's stats and the stored coins.
        Assert.Equal(1, played.coinsCollected);
        Assert.Equal(1, Inventory.Instance.Coins.Value);
        Assert.Equal(1, played.checkpointsCleared);
        Assert.Equal(1, Inventory.Instance.CheckpointsInCurrentWorld.Value);
        Assert.Equal(30, World.Instance.LastCheckpointDistance.Value);

        game.ReloadScene();
        HostScene.Step();
        // The same PerGameStats object is zeroed, and the old Game has been destroyed, so Unity's
        // == null is true.
        Assert.Equal(0, played.coinsCollected);
        Assert.Equal(0, played.checkpointsCleared);
        Assert.True(game == null);

        // A new mission, started in another world, counts Summer's distance from that checkpoint.
        Mission.Instance.ForceComplete();
        Inventory.Instance.SelectedWorldType.Value = (int)WorldType.RaceTrack;
        NewRun(save);
        // Summer's mission distance is the 30 stored at its checkpoint.
        Assert.Equal(30, World.worlds[(int)WorldType.Summer].MissionDistance.Value);
    }

    [Fact]
    public void GameplayTimeScaleFollowsRemoteSettings()
    {
        NewRun(NewSaveFile());
        Assert.Equal(1f, SteppyRemoteSettings.gameplayTimeScale);
        RemoteSettings.SetValue("gameplayTimeScale", 0.5f);
        HostScene.Step();
        Assert.Equal(0.5f, SteppyRemoteSettings.gameplayTimeScale);
        Assert.Equal(0.5f, Time.timeScale);
        // The value is put back so later tests see a scale of 1.
        RemoteSettings.SetValue("gameplayTimeScale", 1f);
    }

    [Fact]
    public void AScreenSizeChangeCallsEachListenerOnce()
    {
        NewRun(NewSaveFile());
        int a = 0, b = 0;
        ScreenChangeReciever first = new ScreenChangeReciever();
        ScreenChangeReciever second = new ScreenChangeReciever();
        first.Register(() => a++);
        second.Register(() => b++);
        // Walked first, a listener that leaves during its call stops no other.
        ScreenChangeReciever leaving = new ScreenChangeReciever();
        leaving.Register(() => leaving.UnRegister());
        HostScene.Step();
        // With no size change, stepping calls no listener.
        Assert.Equal(0, a + b);

        Screen.SetResolution(800, 600, false);
        HostScene.Step();
        HostScene.Step();
        first.UnRegister();
        second.UnRegister();
        // Both listeners are removed before this change, so it adds nothing to either count.
        Screen.SetResolution(1920, 1080, false);
        // Two steps after one change still give a single call each.
        Assert.Equal(1, a);
        Assert.Equal(1, b);
    }
}
