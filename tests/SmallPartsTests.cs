using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestRun;

// J10, J14, J15, J16: buttons, text and the small screen parts, in the host's scene.
public class SmallPartsTests
{
    static int Item(string name)
    {
        return Inventory.Instance.GetItem(name, 0).Value;
    }

    [Fact]
    public void J15_SoundTogglesFlipTheirItemsAndKeepThem()
    {
        string save = NewSaveFile();
        NewRun(save);
        int sfx = Item("SFXVolume");
        HostCommands.Run("click SFXToggle");
        Assert.Equal(sfx == 0 ? 1 : 0, Item("SFXVolume"));

        NewRun(save);
        Assert.Equal(sfx == 0 ? 1 : 0, Item("SFXVolume"));
        HostCommands.Run("click SFXToggle");
        Assert.Equal(sfx, Item("SFXVolume"));

        MeshButton music = GameObject.Find("MusicToggle").GetComponent<MeshButton>();
        int clicks = 0;
        music.onClick.AddListener(() => clicks++);
        int volume = Item("MusicVolume");
        HostCommands.Run("frames 10");
        HostCommands.Run("key M");
        HostCommands.Run("frames 1");
        Assert.Equal(1, clicks);
        Assert.Equal(volume == 0 ? 1 : 0, Item("MusicVolume"));

        music.interactable = false;
        HostCommands.Run("click MusicToggle");
        Assert.Equal(1, clicks);
        Assert.Equal(volume == 0 ? 1 : 0, Item("MusicVolume"));

        // Escape reaches a back button through Game.
        HostCommands.Run("state CharacterSelect");
        HostCommands.Run("frames 60");
        HostCommands.Run("key Escape");
        HostCommands.Run("frames 2");
        Assert.False(Game.Instance.IsInCharacterSelect);
    }

    [Fact]
    public void J15_ShopSwitchShowsTheOtherPagesButtonAndCallsBack()
    {
        NewRun(NewSaveFile());
        Yodo1ShopSwtich shopSwitch = new GameObject("ShopSwitch").AddComponent<Yodo1ShopSwtich>();
        shopSwitch.coinButton = new GameObject("Coin", typeof(RectTransform)).AddComponent<MeshButton>();
        shopSwitch.giftButton = new GameObject("Gift", typeof(RectTransform)).AddComponent<MeshButton>();
        shopSwitch.giftButton.onClick.AddListener(shopSwitch.OnGiftPressed);
        int calls = 0;
        shopSwitch.onLaterExecuteCallBack.AddListener(() => calls++);
        HostScene.Step();
        Assert.False(shopSwitch.coinButton.gameObject.activeSelf);

        HostCommands.Run("click Gift");
        Assert.Equal(1, calls);
        Assert.True(shopSwitch.IsShopType(Yodo1ShopSwtich.Yodo1ShopType.Gift));
        Assert.True(shopSwitch.coinButton.gameObject.activeSelf);
        Assert.False(shopSwitch.giftButton.gameObject.activeSelf);

        shopSwitch.OnCoinPressed();
        HostScene.Step();
        Assert.Equal(2, calls);
        Assert.True(shopSwitch.giftButton.gameObject.activeSelf);
    }

    [Fact]
    public void J14_SmallScreenParts()
    {
        Game game = NewRun(NewSaveFile());
        StretchableUIElement bar = game.characterTurnTable.GetComponentInChildren<StretchableUIElement>(true);
        Assert.Equal(-2f, bar.left.localPosition.x);
        Assert.Equal(2f, bar.right.localPosition.x);
        Assert.Equal(4f, bar.mid.localScale.x);

        // Each time character select comes up, a translated upsell phrase; none when no key matches.
        RandomStringOnEnable upsell = game.characterTurnTable.GetComponentInChildren<RandomStringOnEnable>(true);
        HostCommands.Run("state CharacterSelect");
        HostCommands.Run("frames 60");
        FontRenderer text = upsell.GetComponentInChildren<FontRenderer>();
        Assert.StartsWith("CharacterUpsell_", text.translationKey.Key);
        Assert.NotEqual(text.translationKey.Key, text.translationKey.Translation);
        upsell.keyMustStartWith = "NoSuchPrefix_";
        upsell.gameObject.SetActive(false);
        upsell.gameObject.SetActive(true);
        Assert.Null(text.translationKey.Key);

        // The prize machine's sign shows strip 2 of 32 after a second.
        AnimationEvent sign = game.launcherMachine.GetComponentInChildren<AnimationEvent>(true);
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        sign.skinnedMeshRenderer.GetPropertyBlock(block);
        Assert.Equal(2f / 32f, block.GetVector("_MainTex_ST").w);

        Assert.Null(RandomSoundCollectionHelper.NextSound(null));
        RandomSoundCollection sounds = ScriptableObject.CreateInstance<RandomSoundCollection>();
        sounds.clips = new[] { AudioClip.Create("a", 10, 1, 1000, false), AudioClip.Create("b", 10, 1, 1000, false) };
        Array.ForEach(sounds.clips, c => c.UnloadAudioData());
        sounds.PreloadNextClip();
        AudioClip next = Array.Find(sounds.clips, c => c.loadState == AudioDataLoadState.Loaded);
        Assert.Same(next, sounds.NextSound());
    }

    [Fact]
    public void J16_PanelFocusesItsInitialChildOnceOnTV()
    {
        NewRun(NewSaveFile());
        GameObject panel = new GameObject("Panel");
        GameObject first = new GameObject("First");
        GameObject second = new GameObject("Second");
        first.transform.SetParent(panel.transform, false);
        second.transform.SetParent(panel.transform, false);
        first.AddComponent<Button>();
        second.AddComponent<Button>();
        panel.AddComponent<FocusChildSelectableWhenEnabled>().initial = second;
        HostScene.Step();
        Assert.Null(EventSystem.current.currentSelectedGameObject);

        EventSystem.current.gameObject.AddComponent<TVOSInputModule>();
        HostScene.Step();
        Assert.Same(second, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void J10_WalkingFarEnoughUnlocksTheDistanceAchievementAndItsWorldWhenTheRunEnds()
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
        Assert.Equal(1, Inventory.Instance.Games.Value);
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement_WalkFarAway", 0));
        Assert.True(walk.HasUnlockedThisGame);
        Assert.True(walk.hasUnlockedThisSession);
        Assert.True(World.GetWorldForType(WorldType.Winter).IsUnlocked());
        // One unlocked only by a purchase stays locked.
        Assert.False(World.GetWorldForType(WorldType.Lava).IsUnlocked());
    }
}
