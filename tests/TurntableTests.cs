using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestRun;

// Character select and its rows on the TV remote, in the host's scene: Steppy fully
// unlocked, Cat with its legs won (body and head locked), the others locked.
public class TurntableTests
{
    static string Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            HostCommands.Run(command);
        }
        return TurntableScene.State();
    }

    [Fact]
    public void RowsScrollAndSnapLockedPartAsksUnpaidPlaySavesBackRestoresGenderFlips()
    {
        string save = NewSaveFile();
        Game game = NewRun(save);
        CharacterProperties cat = CharacterProperties.GetCharacterProperties("Cat");
        cat.legs.Unlock();
        game.IsInWorldSelect = true;
        Assert.Contains("rows Steppy Steppy Steppy saved=Steppy,Steppy,Steppy", Run("frames 40", "click Costumes", "frames 60"));

        // A tap left of centre on the legs row moves it one character; it snaps.
        Assert.Contains("rows Cat Steppy Steppy", Run("down 0.2 0.3", "up", "frames 60"));
        Assert.InRange(game.characterTurnTable.scrollStates[0].listPosition, -0.01f, 0.01f);
        // A drag on the body row moves that row alone.
        Assert.Contains("rows Cat Cat(locked) Steppy", Run("down 0.5 0.5", "move 0.55 0.5", "move 0.62 0.5", "frames 10", "up", "frames 60"));

        // Play with Cat's locked body asks the store for it, which answers unpaid: nothing unlocks.
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        Run("click CharacterPlayButton");
        Console.SetOut(stdout);
        Assert.Contains("Purchase not paid: c_cat.body", log.ToString());
        Assert.False(cat.body.isUnlocked);
        Assert.True(game.IsInCharacterSelect);

        // The remote: the body row back to Steppy, then accept saves and goes to world select.
        Assert.Contains("rows Cat Steppy Steppy", Run("click BodyRow", "nav Right", "nav Left", "nav Left", "frames 60"));
        Run("nav Submit", "frames 30");
        Assert.True(game.IsInWorldSelect);

        // The save survives a restart; back first scrolls to it, then leaves.
        game = NewRun(save);
        Assert.Contains("rows Cat Steppy Steppy saved=Cat,Steppy,Steppy", Run("state CharacterSelect", "frames 60"));
        Assert.Contains("rows Steppy Steppy Steppy", Run("click LegsRow", "nav Left", "frames 60"));
        Run("nav Cancel", "frames 5");
        Assert.True(game.IsInCharacterSelect);
        Assert.Contains("rows Cat Steppy Steppy", TurntableScene.State());
        Run("frames 90");
        Assert.False(game.IsInCharacterSelect);

        // The gender button flips BeFemale.
        Run("state CharacterSelect", "frames 60", "click GenderButton");
        Assert.True(Inventory.Instance.BeFemale.Bool);

        // Legs won in the prize machine and equipped there show in character select; Play keeps them.
        NewRun(NewSaveFile());
        Run("click WinAPrizeButton", "frames 60", "click LauncherAdButton", "frames 480", "click LauncherContinueButton");
        Assert.Contains("rows Penguin Steppy Steppy", Run("state CharacterSelect", "frames 60"));
        Run("click CharacterPlayButton");
        Assert.Equal(3, Inventory.GetSelectionValueForSliceType(0).Value);
    }
}
