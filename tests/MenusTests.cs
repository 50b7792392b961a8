using System;
using UnityEngine;
using Xunit;
using static TestRun;

// The world select and the holiday menu, in the host's scene.
public class MenusTests
{
    // A start of the game on the given save file, on the world select as the program starts.
    static Game StartOnWorldSelect(string saveFile)
    {
        Reset(saveFile);
        Game game = HostScene.Build();
        game.IsInWorldSelect = true;
        HostCommands.Run("frames 40");
        return game;
    }

    static string Shown(string name)
    {
        FontRenderer text = GameObject.Find(name).GetComponent<FontRenderer>();
        return text.ActualText ?? text.translationKey.Key;
    }

    [Fact]
    public void DragAndTapBrowseWorldsALockedOneStaysLockedUnpaidPlaySavesAndEntersGameplay()
    {
        string save = NewSaveFile();
        Game game = StartOnWorldSelect(save);
        WorldSelectMenu menu = game.worldSelectMenu;
        // Six worlds and the running activity's.
        Assert.Equal("1 / 7", Shown("WorldCounter"));

        // A drag to the left moves one world on and snaps to it.
        HostCommands.Run("down 0.75 0.5");
        HostCommands.Run("move 0.5 0.5");
        HostCommands.Run("move 0.25 0.5");
        HostCommands.Run("up");
        HostCommands.Run("frames 60");
        Assert.Equal((int)WorldType.Lava, menu.currentSelectedWorld);
        Assert.Equal("2 / 7", Shown("WorldCounter"));
        Assert.Equal("WorldTitle_Lava", Shown("WorldTitle"));
        Assert.InRange(menu.velocity, -0.001f, 0.001f);

        // Locked, it shows the world pack's price; unpaid, play leaves it locked.
        Assert.Equal("¥18.00", Shown("Text"));
        HostCommands.Run("click PlayButton");
        Assert.False(World.worlds[(int)WorldType.Lava].IsUnlocked());
        Assert.True(game.IsInWorldSelect);

        // Two taps in the right quarter: Holiday (locked, its own price), then the open Race Track;
        // play saves it, reloads and enters gameplay.
        HostCommands.Run("down 0.9 0.5");
        HostCommands.Run("up");
        HostCommands.Run("frames 40");
        Assert.Equal("WorldTitle_Holiday", Shown("WorldTitle"));
        Assert.Equal("¥12.00", Shown("Text"));
        HostCommands.Run("down 0.9 0.5");
        HostCommands.Run("up");
        HostCommands.Run("frames 40");
        HostCommands.Run("click PlayButton");
        Assert.NotSame(game, Game.Instance);
        Assert.True(Game.Instance.IsInGameplay);

        StartOnWorldSelect(save);
        Assert.Equal((int)WorldType.RaceTrack, Game.Instance.worldSelectMenu.currentSelectedWorld);
        Assert.Equal("WorldTitle_RaceTrack", Shown("WorldTitle"));
    }

    [Fact]
    public void OneGiftADayCoinsThenALaunchBuyAllUnpaidBack()
    {
        Game game = StartOnWorldSelect(NewSaveFile());
        // Unregistered, the menu is still the scene's.
        HolidayMenu menu = GameObject.Find("HolidayMenu").GetComponent<HolidayMenu>();
        HolidayMenu.Instance = null;
        Assert.Same(menu, HolidayMenu.Instance);
        HostCommands.Run("click HolidayEntrance");
        Assert.True(game.IsInHolidayMenu);
        HostCommands.Run("click HolidayBack");
        Assert.True(game.IsInWorldSelect);

        HolidayMenu.Instance.gotoHoliday();
        HostCommands.Run("click HolidayGift2");
        Assert.Equal(0, Inventory.Instance.Coins.Value);
        HostCommands.Run("click HolidayGift1");
        int coins = Inventory.Instance.Coins.Value;
        Assert.InRange(coins, 50, 140);
        Assert.True(game.IsInGameplay);

        // The next gift waits for midnight; the countdown shows the time left.
        HostCommands.Run("click HolidayGift2");
        Assert.Equal(coins, Inventory.Instance.Coins.Value);
        SavedDate next = Inventory.Instance.Yodo1JanpanTimeOfNextHolidayGift;
        Assert.Equal(UnbiasedTime.Now.Date.AddDays(1), next.Value, TimeSpan.FromSeconds(2));
        HostCommands.Run("frames 70");
        TimeSpan shown = TimeSpan.Parse(GameObject.Find("HolidayNextGift").GetComponent<FontRenderer>().stringToInsert);
        Assert.Equal(next.TimeUntil.TotalSeconds, shown.TotalSeconds, 2.0);

        // After midnight the second gift is a launch without spin.
        next.TimeSince = TimeSpan.FromMinutes(1);
        HostCommands.Run("click HolidayGift2");
        Assert.True(game.IsInLauncherSelect);
        Assert.True(game.launcherMachine.gameObject.activeSelf);
        Assert.Equal(3, Inventory.Instance.Yodo1JanpanHolidayGiftsOpened.Value);

        HostCommands.Run("click HolidayBuyAll");
        Assert.False(Inventory.Instance.Yodo1JanpanHolidayUnlocked.Bool);
        Assert.True(GameObject.Find("HolidayBuyAll") != null);

        // At Christmas the menu hides the gifts opened at Christmas.
        GameObject gift3 = GameObject.Find("HolidayGift3");
        HolidayMenu.holidayType = HolidayMenu.HolidayType.CHRISTMAS;
        Inventory.Instance.HolidayGiftsOpened.Value = 4;
        menu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
        Assert.False(gift3.activeSelf);
    }
}
