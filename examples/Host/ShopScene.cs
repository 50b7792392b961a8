using System.Globalization;
using UnityEngine;
using static HostScene;

/// <summary>
/// The gift shop's part of the scene: the Yodo1 UI manager with the death screen's revive button,
/// and the prefabs the shop loads (its menu, its button, a pack's preview, a badge), waiting under
/// an inactive holder so they neither wake up nor go with a scene.
/// </summary>
public static class ShopScene
{
    public static void Build(Game game)
    {
        Yodo1UIManager ui = Yodo1UIManager.Instance;
        ui.transform.SetParent(game.rootTransform, false);
        ui.yodo1ReviveButton = Button(ui.transform, "ReviveButton", () => Game.Instance.yodo1ShopSelectMenu.yodo1StartReviveButton()).gameObject;
        ui.yodo1ReviveButton.SetActive(false);
        // At the game's start the shop reads the publisher's settings and puts its button in the
        // world select, the main menu's bottom row and the turntable's bottom row.
        game.mainButtons.bottomButtons = Child(game.mainButtons.transform, "BottomButtons");
        if (Resources.Load<GameObject>("Valdedor/UI/Shop/ShopSelectMenu") != null)
        {
            return;
        }

        GameObject assets = new GameObject("ShopAssets");
        assets.SetActive(false);

        MeshButton shopButton = Button(assets.transform, "ShopButton", () =>
        {
            Yodo1ShopSelectMenu shop = Game.Instance.yodo1ShopSelectMenu;
            shop.RecordBackState(Game.Instance.menuState);
            shop.SortShopOrder();
            shop.ShowShop();
        });
        Resources.Register("Valdedor/UI/Shop/ShopButton", shopButton.gameObject);

        GameObject menuObject = new GameObject("ShopSelectMenu", typeof(RectTransform));
        menuObject.transform.SetParent(assets.transform, false);
        Yodo1ShopSelectMenu menu = menuObject.AddComponent<Yodo1ShopSelectMenu>();
        menu.canvas = Child(menuObject.transform, "ShopCanvas");
        menu.buttonCanvasOffset = Child(menu.canvas, "ButtonCanvas");
        menu.coinCanvasOffset = Child(menu.canvas, "CoinCanvas");
        menu.countCanvasOffset = Child(menu.canvas, "CountCanvas");
        menu.boardCanvasOffset = Child(menu.canvas, "BoardCanvas");
        menu.acceptButton = Button(menu.buttonCanvasOffset, "ShopAcceptButton", () => Game.Instance.yodo1ShopSelectMenu.AcceptPressed());
        menu.canvas.gameObject.AddComponent<FocusChildSelectableWhenEnabled>().initial = menu.acceptButton.gameObject;
        Button(menu.buttonCanvasOffset, "ShopBackButton", () => Game.Instance.yodo1ShopSelectMenu.BackPressed()).respondToKey = KeyCode.Escape;
        // The page switch shows the button of the other page: coins or gifts.
        Yodo1ShopSwtich pages = Child(menu.buttonCanvasOffset, "ShopPageSwitch").gameObject.AddComponent<Yodo1ShopSwtich>();
        pages.coinButton = Button(pages.transform, "ShopCoinPageButton", () => Pages().OnCoinPressed());
        pages.giftButton = Button(pages.transform, "ShopGiftPageButton", () => Pages().OnGiftPressed());
        menu.leftArrowPos = Child(menu.buttonCanvasOffset, "LeftArrow");
        menu.rightArrowPos = Child(menu.buttonCanvasOffset, "RightArrow");
        menu.priceText = Text(menu.acceptButton.transform, "ShopPrice");
        menu.shopTitle = Text(menu.boardCanvasOffset, "ShopTitle");
        menu.shopDesc = Text(menu.boardCanvasOffset, "ShopDesc");
        menu.limitShopDesc = Text(menu.boardCanvasOffset, "ShopLimit");
        menu.event_name = Text(Child(menu.boardCanvasOffset, "EventBoard"), "ShopEventName");
        menu.boardObj = Child(menu.boardCanvasOffset, "BadgeBoard").gameObject;
        menu.badgePos = Child(menu.boardCanvasOffset, "BadgePos");
        menu.shopView = Child(menuObject.transform, "ShopView");
        menu.shopView.localPosition = new Vector3(0f, 1f, 2f);
        menu.m_distanceBetweenShop = 1f;
        Resources.Register("Valdedor/UI/Shop/ShopSelectMenu", menuObject);

        // A pack's preview: the character slots, badge anchors, revive desk, badge board and chest.
        GameObject pack = new GameObject("GiftPack");
        pack.transform.SetParent(assets.transform, false);
        pack.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "GiftPack" };
        pack.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("GiftPack");
        foreach (string slot in new[] { "characterPos", "Left", "Right", "InFront" })
        {
            Child(pack.transform, slot).gameObject.AddComponent<Yodo1ShopIAPItme>();
        }
        Yodo1ShopPrefabInfo info = pack.AddComponent<Yodo1ShopPrefabInfo>();
        info.badgeFront = Hidden(pack.transform, "badgeFront");
        info.badgeLeft = Hidden(pack.transform, "badgeLeft");
        info.badgeRight = Hidden(pack.transform, "badgeRight");
        info.badgePos = Hidden(pack.transform, "badgePos");
        info.item_revive = Hidden(pack.transform, "item_revive");
        info.chest = Hidden(pack.transform, "chest");
        Resources.Register("Valdedor/UI/Shop/GiftPack", pack);

        GameObject badge = new GameObject("StarBadge");
        badge.transform.SetParent(assets.transform, false);
        badge.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "StarBadge" };
        badge.AddComponent<MeshRenderer>();
        Resources.Register("Valdedor/Badges/Star", badge);
    }

    /// <summary>
    /// The shop's lines as shown (selected pack, price, title, description, limit), or null when
    /// the shop is not shown.
    /// </summary>
    public static string State()
    {
        Yodo1ShopSelectMenu menu = Game.Instance != null ? Game.Instance.yodo1ShopSelectMenu : null;
        if (menu == null || !Game.Instance.IsInYodo1ShopSelect)
        {
            return null;
        }
        return string.Format(CultureInfo.InvariantCulture, "shop: pack {0}/{1} price={2} title={3} desc={4} limit={5} page button={6}",
            menu.currentSelectedShop, menu.maxScrollIndex, Shown(menu.priceText), Shown(menu.shopTitle), Shown(menu.shopDesc), Shown(menu.limitShopDesc),
            Pages().coinButton.gameObject.activeSelf ? "coins" : "gifts");
    }

    // The shown shop's page switch (the prefab's buttons call the clone's).
    static Yodo1ShopSwtich Pages()
    {
        return Game.Instance.yodo1ShopSelectMenu.GetComponentInChildren<Yodo1ShopSwtich>(true);
    }

    static GameObject Hidden(Transform parent, string name)
    {
        GameObject child = Child(parent, name).gameObject;
        child.SetActive(false);
        return child;
    }
}
