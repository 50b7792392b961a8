using UnityEngine;
using Xunit;
using static TestRun;

// The prize machine, through the host's scene with the random pick seeded: a bought launch
// takes 100 coins and unlocks a new part, a repeat pays the tile's coins, under 100 coins nothing
// is bought; a free launch takes and pays nothing; the holiday gift's launch skips the spin; back
// waits for the launch; continue equips the part and goes to world select.
public class LauncherTests
{
    static CharacterLauncherMachine NewRun(int coins)
    {
        Reset(NewSaveFile());
        UnityEngine.Random.InitState(22);
        Game game = HostScene.Build();
        HostScene.Step();
        Inventory.Instance.Coins.Value = coins;
        HostCommands.Run("click WinAPrizeButton");
        HostCommands.Run("frames 60");
        return game.launcherMachine;
    }

    static void RunLaunch(CharacterLauncherMachine machine)
    {
        for (int i = 0; i < 1200 && machine.hasStartedLaunch; i++)
        {
            HostScene.Step();
        }
        Assert.False(machine.hasStartedLaunch);
    }

    static void UnlockEveryTile(CharacterLauncherMachine machine)
    {
        for (int tile = 0; tile < machine.launchTypes[2].onePastLastTile; tile++)
        {
            CharacterSliceProperties prop = machine.GetPropsForTile(tile);
            if (prop != null && !prop.isUnlocked)
            {
                prop.Unlock();
            }
        }
    }

    [Fact]
    public void BuyUnlocksNewPartRepeatPaysCoinsTooPoorBuysNothingContinueEquips()
    {
        CharacterLauncherMachine machine = NewRun(250);
        HostCommands.Run("click LauncherBuyButton");
        Assert.Equal(150, Inventory.Instance.Coins.Value);
        Assert.True(machine.hasStartedLaunch);
        RunLaunch(machine);
        // The first launch can give only the first rarity's legs.
        CharacterSliceProperties won = CharacterProperties.GetCharacterProperties("Penguin").legs;
        Inventory.currentGenerationId++;
        Assert.True(won.isUnlocked);
        Assert.Equal(1, machine.launcherObjects.selectedType);
        Assert.Contains("prize=企鹅 普通 new=True", LauncherScene.State());
        Assert.Equal(150, Inventory.Instance.Coins.Value);

        // Every part owned: the next launch is a repeat and pays its tile's coins.
        UnlockEveryTile(machine);
        int unlocks = Inventory.Instance.CharacterUnlockCount.Value;
        HostCommands.Run("click LauncherRetryBuyButton");
        RunLaunch(machine);
        HostCommands.Run("frames 90");
        // The landed ragdoll settles by its velocities; its angular drag stays as it was.
        foreach (CharacterRigidbody body in AllBodies.ForBiPed(BiPed.Instance))
            Assert.Equal(0.05f, body.body.angularDrag);
        Assert.Equal(unlocks + 1, Inventory.Instance.CharacterUnlockCount.Value);
        Assert.Equal(50 + 20, Inventory.Instance.Coins.Value);

        Assert.False(machine.purchaseButtons[0].interactable);
        HostCommands.Run("click LauncherRetryBuyButton");
        Assert.False(machine.hasStartedLaunch);
        Assert.Equal(70, Inventory.Instance.Coins.Value);

        HostCommands.Run("click LauncherContinueButton");
        Assert.True(Game.Instance.IsInWorldSelect);
        Assert.Equal(machine.unlockedSlice.characterIndex, Inventory.GetSelectionValueForSliceType((int)machine.unlockedSlice.type).Value);
    }

    [Fact]
    public void FreeLaunchTakesAndPaysNothingGiftLaunchSkipsTheSpinBackWaitsForTheLaunch()
    {
        CharacterLauncherMachine machine = NewRun(40);
        UnlockEveryTile(machine);
        HostCommands.Run("click LauncherAdButton");
        Assert.True(machine.hasStartedLaunch);
        HostCommands.Run("click LauncherRetryBackButton");
        Assert.True(Game.Instance.IsInLauncherSelect);
        RunLaunch(machine);
        HostCommands.Run("frames 90");
        Assert.Equal(40, Inventory.Instance.Coins.Value);
        HostCommands.Run("click LauncherRetryBackButton");
        Assert.True(Game.Instance.IsInGameplay);

        // The holiday gift: the wheel's choice is shown at once.
        machine.gameObject.SetActive(true);
        Game.Instance.IsInLauncherSelect = true;
        machine.LaunchWithoutSpin();
        Assert.True(machine.launcherObjects.selectedType > 0);
        Assert.True(machine.hasStartedLaunch);
        RunLaunch(machine);
    }
}
