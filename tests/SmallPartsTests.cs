/*
 * Tests drive the host's scene through text commands (click, key, nav, state, frames, down and up)
 * sent to HostCommands, then read back Inventory items, component fields and the EventSystem's
 * selection. Most tests start a fresh game on a new temporary save file through TestRun, so every
 * item is read from storage again. The sound test keeps one save file across two runs to show that
 * a toggled item persists. Item and Selected are small readers used by the asserts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static TestRun;

// Buttons, text and the small screen parts, in the host's scene.
public class SmallPartsTests
{
    /// <summary>
    /// Reads the item again on each call, so an assert sees the value left by the last command
    /// rather than one cached earlier.
    /// </summary>
    static int Item(string name)
    {
        return Inventory.Instance.GetItem(name, 0).Value;
    }

    [Fact]
    public void SoundTogglesFlipTheirItemsAndKeepThem()
    {
        // One save file serves both runs, so the flip made here has to survive the fresh start
        // below.
        string save = NewSaveFile();
        NewRun(save);
        int sfx = Item("SFXVolume");
        HostCommands.Run("click SFXToggle");
        // The expected value swaps 0 and 1: if sfx was 0 the toggle must give 1, any other start
        // must give 0; a second click then restores sfx.
        Assert.Equal(sfx == 0 ? 1 : 0, Item("SFXVolume"));

        NewRun(save);
        Assert.Equal(sfx == 0 ? 1 : 0, Item("SFXVolume"));
        HostCommands.Run("click SFXToggle");
        Assert.Equal(sfx, Item("SFXVolume"));

        MeshButton music = GameObject.Find("MusicToggle").GetComponent<MeshButton>();
        int clicks = 0;
        // The listener counts clicks, so the test can tell that the M key went through the
        // button's onClick exactly once rather than changing the item directly.
        music.onClick.AddListener(() => clicks++);
        int volume = Item("MusicVolume");
        HostCommands.Run("frames 10");
        HostCommands.Run("key M");
        HostCommands.Run("frames 1");
        Assert.Equal(1, clicks);
        Assert.Equal(volume == 0 ? 1 : 0, Item("MusicVolume"));

        // With the button not interactable, a click must neither fire onClick (clicks stays 1) nor
        // change MusicVolume.
        music.interactable = false;
        HostCommands.Run("click MusicToggle");
        Assert.Equal(1, clicks);
        Assert.Equal(volume == 0 ? 1 : 0, Item("MusicVolume"));

        // Escape reaches the shown screen's back button through Game; in play there is none.
        foreach (MenuState screen in new[] { MenuState.CharacterSelect, MenuState.Yodo1ShopSelect, MenuState.HolidayMenu, MenuState.LauncherSelect, MenuState.Gameplay })
        {
            HostCommands.Run("state " + screen);
            HostCommands.Run("frames 60");
            HostCommands.Run("key Escape");
            HostCommands.Run("frames 2");
            Assert.Equal(MenuState.Gameplay, Game.Instance.menuState);
        }
    }

    [Fact]
    public void ShopSwitchShowsTheOtherPagesButtonAndCallsBack()
    {
        NewRun(NewSaveFile());
        HostCommands.Run("state Yodo1ShopSelect");
        HostCommands.Run("frames 30");
        // The listener records whether the gift page is current at the moment the callback fires,
        // so giftPageSeen goes true after the gift click and back to false after the coin click.
        Yodo1ShopSwtich shopSwitch = Game.Instance.yodo1ShopSelectMenu.GetComponentInChildren<Yodo1ShopSwtich>();
        bool giftPageSeen = false;
        shopSwitch.onLaterExecuteCallBack.AddListener(() => giftPageSeen = shopSwitch.IsShopType(Yodo1ShopSwtich.Yodo1ShopType.Gift));
        Assert.False(shopSwitch.coinButton.gameObject.activeSelf);

        HostCommands.Run("click ShopGiftPageButton");
        // No frames run between the click and this assert, so the callback has to fire during the
        // click itself.
        Assert.True(giftPageSeen);
        Assert.True(shopSwitch.coinButton.gameObject.activeSelf);
        Assert.False(shopSwitch.giftButton.gameObject.activeSelf);

        HostCommands.Run("click ShopCoinPageButton");
        Assert.False(giftPageSeen);
        Assert.True(shopSwitch.giftButton.gameObject.activeSelf);
    }

    [Fact]
    public void SmallScreenParts()
    {
        Game game = NewRun(NewSaveFile());
        // The true argument includes inactive children, so the part is found while the turntable
        // is not on screen.
        StretchableUIElement bar = game.characterTurnTable.GetComponentInChildren<StretchableUIElement>(true);
        Assert.Equal(-2f, bar.left.localPosition.x);
        Assert.Equal(2f, bar.right.localPosition.x);
        // The mid piece is scaled to span the gap between the two ends: 2 - (-2) = 4.
        Assert.Equal(4f, bar.mid.localScale.x);

        // Each time character select comes up, a translated upsell phrase; none when no key matches.
        RandomStringOnEnable upsell = game.characterTurnTable.GetComponentInChildren<RandomStringOnEnable>(true);
        HostCommands.Run("state CharacterSelect");
        HostCommands.Run("frames 60");
        FontRenderer text = upsell.GetComponentInChildren<FontRenderer>();
        Assert.StartsWith("CharacterUpsell_", text.translationKey.Key);
        // A translation that differs from its key shows that a real entry was found for the chosen
        // key.
        Assert.NotEqual(text.translationKey.Key, text.translationKey.Translation);
        upsell.keyMustStartWith = "NoSuchPrefix_";
        upsell.gameObject.SetActive(false);
        // Turning the object off and on again makes it pick anew with the changed prefix.
        upsell.gameObject.SetActive(true);
        Assert.Null(text.translationKey.Key);

        // The prize machine's sign shows strip 2 of 32 after a second.
        AnimationEvent sign = game.launcherMachine.GetComponentInChildren<AnimationEvent>(true);
        // The offset is read from the renderer's own property block, not from its shared material.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        sign.skinnedMeshRenderer.GetPropertyBlock(block);
        // In _MainTex_ST, x and y hold the tiling and z and w the offset, so w is the vertical
        // offset: 2/32 = 0.0625.
        Assert.Equal(2f / 32f, block.GetVector("_MainTex_ST").w);

        Assert.Null(RandomSoundCollectionHelper.NextSound(null));
        RandomSoundCollection sounds = ScriptableObject.CreateInstance<RandomSoundCollection>();
        // Two short clips, both unloaded, so the one PreloadNextClip loads is the only loaded clip
        // and Array.Find can identify it; NextSound must then return that same clip.
        sounds.clips = new[] { AudioClip.Create("a", 10, 1, 1000, false), AudioClip.Create("b", 10, 1, 1000, false) };
        Array.ForEach(sounds.clips, c => c.UnloadAudioData());
        sounds.PreloadNextClip();
        AudioClip next = Array.Find(sounds.clips, c => c.loadState == AudioDataLoadState.Loaded);
        Assert.Same(next, sounds.NextSound());
    }

    static string Selected()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        // Null when nothing is selected.
        return selected != null ? selected.name : null;
    }

    [Fact]
    public void OnTVTheWorldSelectAndTheShopFocusTheirFirstButton()
    {
        // Off TV, world select leaves nothing selected.
        NewRun(NewSaveFile()).IsInWorldSelect = true;
        HostCommands.Run("frames 40");
        Assert.Null(Selected());

        // The TV flag is set only while the scene is built, and finally clears it even if NewRun
        // throws, so later tests run off TV.
        HostScene.IsTV = true;
        try
        {
            NewRun(NewSaveFile()).IsInWorldSelect = true;
        }
        finally
        {
            HostScene.IsTV = false;
        }
        HostCommands.Run("frames 40");
        Assert.Equal("PlayButton", Selected());
        // The shop focuses its accept button, going back returns focus to Play, and Submit on Play
        // starts gameplay.
        HostCommands.Run("click ShopButton(Clone)");
        HostCommands.Run("frames 90");
        Assert.Equal("ShopAcceptButton", Selected());
        HostCommands.Run("click ShopBackButton");
        HostCommands.Run("frames 60");
        Assert.Equal("PlayButton", Selected());
        HostCommands.Run("nav Submit");
        Assert.True(Game.Instance.IsInGameplay);
    }

    [Fact]
    public void WalkingFarEnoughUnlocksTheDistanceAchievementAndItsWorldWhenTheRunEnds()
    {
        NewRun(NewSaveFile());
        // A long walk before: one metre short of the requirement.
        Inventory.Instance.TotalDistanceReached.Value = 999;
        Achievement walk = Achievements.Instance.GetAchievementById("WalkFarAway");
        Assert.Null(Achievements.Instance.GetAchievementById("NoSuchAchievement"));
        WalkOneStep();
        Assert.False(walk.unlockedSaveValue.Bool);
        // The second step, a metre on, lands on a crack: the run ends and the achievement unlocks.
        WalkOneStep();
        Assert.Equal(1000, Inventory.Instance.TotalDistanceReached.Value);
        // Games at 1 shows that the run ended on the second step.
        Assert.Equal(1, Inventory.Instance.Games.Value);
        // The unlock is written to PlayerPrefs under "Achievement_" plus the id.
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement_WalkFarAway", 0));
        Assert.True(walk.HasUnlockedThisGame);
        Assert.True(walk.hasUnlockedThisSession);
        Assert.True(World.GetWorldForType(WorldType.Winter).IsUnlocked());
        // One unlocked only by a purchase stays locked.
        Assert.False(World.GetWorldForType(WorldType.Lava).IsUnlocked());
    }
}
