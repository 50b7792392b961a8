using System;
using UnityEngine;
using Xunit;
using static TestRun;

// The rules of play, through the player's walk in the host's scene: the crack types,
// scoring and combos, a fall's effect on the mission; and the free gift's and the offer's dates.
public class PlayRulesTests
{
    // A new run whose second crack ahead (the one the second step lands on) is of the given type.
    static Crack NewRunWithSecondCrack(Crack.CrackType type)
    {
        NewRun(NewSaveFile());
        Crack crack = Ground.MainPlayerInstance.firstCrack.nextCrack;
        crack.crackType = type;
        return crack;
    }

    [Fact]
    public void AFilledCrackIsSafeEachPaverScoresOnceAndTheComboLastsOnlyTheComboTime()
    {
        Crack filled = NewRunWithSecondCrack(Crack.CrackType.FILLED);
        Ground ground = filled.ground;
        WalkOneStep();
        WalkOneStep();
        Assert.False(Game.Instance.HasPlayerDied);
        // The foot on the filled crack is not clear of it: no score.
        Assert.Equal(1, ground.score);
        for (int i = 0; i < 3; i++)
        {
            WalkOneStep();
        }
        // Each step scored within ComboTime of the last goes on with the combo.
        Assert.Equal(1, filled.combo);
        Assert.Equal(2, filled.nextCrack.combo);
        Assert.Equal(Game.Instance.GetColorForCombo(2), filled.nextCrack.currentComboColor);
        // The fifth step lands on the paver the fourth one scored: no second score.
        Assert.Equal(3, ground.score);

        // A step scored after ComboTime starts the combo again.
        filled = NewRunWithSecondCrack(Crack.CrackType.FILLED);
        WalkOneStep();
        WalkOneStep();
        HostCommands.Run("frames 150");
        WalkOneStep();
        Assert.Equal(2, filled.ground.score);
        Assert.True(filled.hasBeenSteppedInBetween);
        Assert.Equal(0, filled.combo);
    }

    [Fact]
    public void AWebCrackHoldsTheFootInsteadOfKillingUntilItIsPulledFree()
    {
        Crack web = NewRunWithSecondCrack(Crack.CrackType.WEB);
        BiPed player = BiPed.Instance;
        WalkOneStep();
        WalkOneStep();
        Foot held = player.currentFoot.otherFoot;
        Assert.False(Game.Instance.HasPlayerDied);
        Assert.True(held.IsStuckToGround);
        Assert.True(web.IsOverlapping(held.solePos.z, held.footLength));

        // After the other foot's step, its lift: half a second of pulling leaves it on the web and
        // counts no step.
        WalkOneStep();
        Assert.Same(held, player.currentFoot);
        float z = held.solePos.z;
        int steps = Inventory.Instance.GetItem("missionValue").Value;
        WalkOneStep();
        Assert.Same(held, player.currentFoot);
        Assert.True(held.IsStuckToGround);
        Assert.InRange(held.solePos.z, z - 0.05f, z + 0.05f);
        Assert.Equal(steps, Inventory.Instance.GetItem("missionValue").Value);

        // Pulled on, it comes free and steps forward.
        WalkOneStep();
        Assert.False(held.IsStuckToGround);
        Assert.True(held.solePos.z > z + 0.3f);
    }

    [Fact]
    public void AFallResetsTheProgressOfAnInOneGameMissionOnlyAndTheResetIsSaved()
    {
        string save = NewSaveFile();
        NewRun(save);
        WalkOneStep();
        WalkOneStep();
        // The step onto the crack landed before the fall: both steps stay counted.
        Assert.Equal(2, Inventory.Instance.GetItem("missionValue").Value);

        // The second tutorial counts in one game: the fall resets its count, and the reset is saved.
        Mission.Instance.ForceComplete();
        NewRun(save);
        WalkOneStep();
        WalkOneStep();
        Assert.Equal(0, Inventory.Instance.GetItem("missionValue").Value);
        NewRun(save);
        Assert.Equal(0, Inventory.Instance.GetItem("missionValue").Value);
    }

    [Fact]
    public void TheFirstFreeGiftNeedsNoWaitDatesGateGiftAndOffer()
    {
        Game game = NewRun(NewSaveFile());
        Inventory inventory = Inventory.Instance;
        Assert.False(inventory.IsLimitedOfferRunning);
        game.mainButtons.OpenFreeGift();
        Assert.Equal(100, inventory.Coins.Value);
        game.mainButtons.OpenFreeGift();
        Assert.Equal(100, inventory.Coins.Value);
        inventory.LimitedOfferEndTime.TimeUntil = TimeSpan.FromHours(1);
        Assert.True(inventory.IsLimitedOfferRunning);

        // Once their dates have passed, the gift pays again and the offer ends.
        inventory.NextFreeGiftTime.TimeSince = TimeSpan.FromMinutes(1);
        inventory.LimitedOfferEndTime.TimeSince = TimeSpan.FromMinutes(1);
        game.mainButtons.OpenFreeGift();
        Assert.Equal(200, inventory.Coins.Value);
        Assert.False(inventory.IsLimitedOfferRunning);
    }
}
