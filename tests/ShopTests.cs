/*
 * Drives the shop through host commands and reads its state line after each step. The first test
 * browses all six packs by tap, drag and remote, buying nothing while unpaid. The second switches
 * the store to paid and checks what each purchase grants.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestRun;

// The gift shop, browsed by touch and by the TV remote, in the host's scene.
public class ShopTests
{
    /// <summary>
    /// Runs the commands in order, then returns the shop's state text, which is null once the shop
    /// is closed.
    /// </summary>
    static string Shop(params string[] commands)
    {
        foreach (string command in commands)
        {
            HostCommands.Run(command);
        }
        return ShopScene.State();
    }

    [Fact]
    public void BrowseEveryPackByTapDragAndRemoteBuyingUnpaidGrantsNothingBackRestoresTheStateNoviceGift()
    {
        Game game = NewRun(NewSaveFile());
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        Assert.Contains("pack 0/5 price=¥6.00 title=新手礼包 desc=500金币和猫咪套装", Shop("click ShopButton(Clone)", "frames 90"));
        // A tap near the right edge moves on one pack. A leftward drag does the same.
        Assert.Contains("pack 1/5 price=¥3.00 title=金币包", Shop("down 0.9 0.5", "up", "frames 60"));
        Assert.Contains("pack 2/5 price=¥6.00 title=复活胶囊", Shop("down 0.5 0.5", "move 0.4 0.5", "move 0.3 0.5", "up", "frames 60"));

        Shop("click ShopAcceptButton");
        // The store is unpaid here, so accepting grants no revive capsule.
        Assert.Equal(0, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);
        Assert.Contains("pack 3/5 price=¥1.00 title=复活药水", Shop("nav Right", "frames 60"));
        Assert.Contains("pack 5/5 price=¥3.00 title=星星徽章", Shop("nav Right", "frames 60", "nav Right", "frames 60"));
        // nav Right stops at pack 5; nav Left steps back to pack 4.
        Assert.Contains("pack 4/5 price=¥18.00 title=世界礼包", Shop("nav Left", "frames 60"));

        Shop("click ShopBackButton");
        Assert.Equal(MenuState.Gameplay, game.menuState);
        Assert.Null(ShopScene.State());

        // The world select's novice gift opens the shop on its pack; back returns there.
        Assert.Contains("pack 0/5 price=¥6.00 title=新手礼包", Shop("state WorldSelect", "frames 60", "click NoviceGift", "frames 90"));
        Shop("click ShopBackButton");
        Assert.True(game.IsInWorldSelect);
        Console.SetOut(stdout);
        // The console was captured so this check can find any exception logged while browsing.
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void PaidPartAndPacksGrantCoinsPartsRevivesWorldsAndABadgeReviveButtonSpendsACapsule()
    {
        Game game = NewRun(NewSaveFile());
        CharacterProperties cat = CharacterProperties.GetCharacterProperties("Cat");
        // This flag is static, so the finally resets it and later tests see an unpaid store again.
        Valdedor.Purchasing.Store.answerPaid = true;
        try
        {
            // Cat's body, bought from character select.
            Shop("state CharacterSelect", "frames 60", "down 0.5 0.5", "move 0.55 0.5", "move 0.62 0.5", "frames 10", "up", "frames 60", "click CharacterPlayButton");
            Assert.True(cat.body.wasPurchased);
            // Play in character select buys only the part under the drag, which here is Cat's
            // body.
            Assert.False(cat.legs.wasPurchased);
            foreach (Yodo1ShopIAPInfo pack in Yodo1ShopPropertyLiveOPS.Instance.iapInfos)
            {
                pack.Purchase();
            }
        }
        finally
        {
            Valdedor.Purchasing.Store.answerPaid = false;
        }

        // The packs' coin rewards add up to 1000.
        Assert.Equal(1000, Inventory.Instance.Coins.Value);
        for (int type = 0; type < 3; type++)
        {
            // The packs grant the rest of Cat's parts, so all three slice types end up purchased.
            Assert.True(cat.GetPropertiesForSliceType((CharacterSlice.Type)type).wasPurchased);
        }
        Assert.Equal(10, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);
        // The revive packs give 10 capsules and about an hour of free revives.
        Assert.InRange(Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil.TotalMinutes, 59, 60);
        Assert.True(World.GetWorldForType(WorldType.Lava).IsUnlocked());
        Assert.True(World.GetWorldForType(WorldType.Holiday).IsUnlocked());
        Assert.True(Inventory.Instance.GetItem("badge.Star").Bool);

        // After a death in Summer, once the free-revive time is over, the revive button spends a
        // capsule, revives and hides.
        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromMinutes(-1);
        BiPed.Instance.FallOver(BiPed.DeathType.Crack, null);
        Shop("state Gameplay", "click ReviveButton", "frames 5");
        Assert.False(game.HasPlayerDied);
        Assert.Equal(9, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);
        Assert.False(Yodo1UIManager.Instance.yodo1ReviveButton.activeSelf);

        // The bought gift pack leaves the list.
        game.yodo1ShopSelectMenu.SortShopOrder();
        // The bought gift pack drops out, leaving five packs, indexed 0 to 4.
        Assert.Equal(4, game.yodo1ShopSelectMenu.maxScrollIndex);
    }
}
