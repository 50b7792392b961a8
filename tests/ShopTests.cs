using System;
using UnityEngine;
using Xunit;
using static TestRun;

// J25 and the shop part of J16, through the gift shop in the host's scene.
public class ShopTests
{
    static string Shop(params string[] commands)
    {
        foreach (string command in commands)
        {
            HostCommands.Run(command);
        }
        return ShopScene.State();
    }

    [Fact]
    public void J25_BrowseByTapDragAndRemoteBuyingUnpaidGrantsNothingBackRestoresTheState()
    {
        Game game = NewRun(NewSaveFile());
        Assert.Contains("pack 0/5 price=¥6.00 title=新手礼包 desc=500金币和猫咪套装", Shop("click ShopButton(Clone)", "frames 90"));
        Assert.Contains("pack 1/5 price=¥3.00 title=金币包", Shop("down 0.9 0.5", "up", "frames 60"));
        Assert.Contains("pack 2/5 price=¥6.00 title=复活胶囊", Shop("down 0.5 0.5", "move 0.4 0.5", "move 0.3 0.5", "up", "frames 60"));

        Shop("click ShopAcceptButton");
        Assert.Equal(0, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);
        Assert.Contains("pack 3/5 price=¥1.00 title=复活药水", Shop("nav Right", "frames 60"));
        Assert.Contains("pack 2/5", Shop("nav Left", "frames 60"));

        Shop("click ShopBackButton");
        Assert.Equal(MenuState.Gameplay, game.menuState);
        Assert.Null(ShopScene.State());
    }

    [Fact]
    public void J25_PaidPacksGrantCoinsPartsRevivesWorldsAndABadge()
    {
        Game game = NewRun(NewSaveFile());
        Valdedor.Purchasing.Store.answerPaid = true;
        try
        {
            foreach (Yodo1ShopIAPInfo pack in Yodo1ShopPropertyLiveOPS.Instance.iapInfos)
            {
                pack.Purchase();
            }
        }
        finally
        {
            Valdedor.Purchasing.Store.answerPaid = false;
        }

        Assert.Equal(1000, Inventory.Instance.Coins.Value);
        CharacterProperties cat = CharacterProperties.GetCharacterProperties("Cat");
        for (int type = 0; type < 3; type++)
        {
            Assert.True(cat.GetPropertiesForSliceType((CharacterSlice.Type)type).wasPurchased);
        }
        Assert.Equal(10, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);
        Assert.InRange(Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil.TotalMinutes, 59, 60);
        Assert.True(World.GetWorldForType(WorldType.Lava).IsUnlocked());
        Assert.True(World.GetWorldForType(WorldType.Holiday).IsUnlocked());
        Assert.True(Inventory.Instance.GetItem("badge.Star").Bool);

        // A revive spends a capsule once the free-revive time is over.
        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromMinutes(-1);
        game.yodo1ShopSelectMenu.yodo1StartReviveButton();
        Assert.Equal(9, Yodo1UIManager.Instance.Yodo1ReviveCount.Value);

        // The bought gift pack leaves the list.
        game.yodo1ShopSelectMenu.SortShopOrder();
        Assert.Equal(4, game.yodo1ShopSelectMenu.maxScrollIndex);
    }
}
