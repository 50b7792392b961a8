using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static HostScene;

/// <summary>
/// The world select's and the holiday gifts' part of the scene: the worlds (prefabs under Resources
/// "Worlds", one per WorldType, the activity's last), the main camera in front of them, the world
/// select screen and the holiday menu with their inspector fields and buttons.
/// </summary>
public static class WorldSelectScene
{
    // The map pack's worlds are locked by their achievement, Winter by walking 1000 m in all; the
    // others are open.
    static readonly string[] achievementIds = { null, "UnlockLava", "UnlockHoliday", null, "WalkFarAway", null, null };

    static HolidayMenu holiday;
    static FontRenderer nextGift, daysLeft, price;
    static GameObject buyAll;

    public static void Build(Game game)
    {
        GlobalReferences refs = GlobalReferences.Instance;
        refs.UIButtonPlayIcon = new Mesh { name = "PlayIcon" };
        refs.UIButtonShopIcon = new Mesh { name = "ShopIcon" };
        refs.steppyiaps = new[] { new GlobalReferences.SteppyIAP { productID = "iap_map_lava" }, new GlobalReferences.SteppyIAP { productID = "iap_map_holiday" } };
        if (Resources.Load<World>("Worlds/Summer") == null)
        {
            RegisterWorlds();
        }

        WorldSelectMenu menu = new GameObject("WorldSelectMenu").AddComponent<WorldSelectMenu>();
        game.worldSelectMenu = menu;
        menu.m_distanceBetweenWorlds = 2f;
        menu.cameraPositionOffset = new Vector3(0f, 1f, 4f);
        menu.cameraLookatOffset = new Vector3(0f, 1f, 0f);
        menu.uiCanvas = Child(menu.transform, "WorldSelectCanvas").gameObject;
        menu.topOffset = Child(menu.uiCanvas.transform, "Top");
        menu.worldTitleText = Text(menu.topOffset, "WorldTitle");
        menu.worldCounterText = Text(menu.topOffset, "WorldCounter");
        menu.bottomOffset = Child(menu.uiCanvas.transform, "Bottom");
        menu.worldInfoContainer = Child(menu.bottomOffset, "WorldInfo");
        menu.bottomInfo = Child(menu.worldInfoContainer, "BottomInfo");
        menu.infoContainer = Child(menu.bottomInfo, "InfoContainer");
        menu.worldInfoText = Text(menu.infoContainer, "WorldInfoText");
        menu.worldToGoText = Text(menu.infoContainer, "WorldToGo");
        menu.worldToGoText.translationKey = new TranslationReference("WorldToGo");
        menu.buttonsContainer = Child(menu.bottomInfo, "ButtonsContainer");
        menu.playButton = Button(menu.buttonsContainer, "PlayButton", menu.AcceptWorld);
        menu.playButton.fontRenderers = new[] { Text(menu.playButton.transform, "PlayText") };
        menu.playButton.innerTransform = menu.playButton.fontRenderers[0].GetComponent<RectTransform>();
        // On TV the remote starts on the play button.
        menu.playButton.gameObject.AddComponent<Selectable>();
        menu.uiCanvas.AddComponent<FocusChildSelectableWhenEnabled>().initial = menu.playButton.gameObject;
        menu.quickMatchButton = Button(menu.buttonsContainer, "QuickMatchButton", menu.StartQuickMatch);
        menu.noviceGiftObj = Button(menu.buttonsContainer, "NoviceGift", () =>
        {
            Yodo1ShopSelectMenu shop = Game.Instance.yodo1ShopSelectMenu;
            shop.RecordBackState(Game.Instance.menuState);
            shop.SortShopOrder();
            shop.ShowShopNoviceGift();
        }).gameObject;
        // The free-revive time left, and a free launch of the prize machine for a video.
        Yodo1UIManager.Instance.yodo1ReviveTimeText = Text(menu.topOffset, "ReviveTime");
        Yodo1AdManager.instance.gachaAdButtonMenu = Button(menu.buttonsContainer, "GachaAdButton", () =>
        {
            Game.Instance.IsInLauncherSelect = true;
            Yodo1AdManager.instance.showVideo("ADPOSITION_GACHA");
        }).gameObject;
        menu.yodo1MissionObj = Child(menu.buttonsContainer, "Yodo1Mission").gameObject;
        Child(Button(menu.yodo1MissionObj.transform, "Button", () => { }).transform, "item").gameObject.AddComponent<BreathCode>();
        menu.leftArrowPos = Child(menu.uiCanvas.transform, "LeftArrow");
        menu.rightArrowPos = Child(menu.uiCanvas.transform, "RightArrow");

        // The camera stands in front of the worlds' row and looks back at it (the next world is on
        // the screen's right), as at the shop's.
        Camera camera = MainCamera.Instance;
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = menu.desiredCameraPosition;
        camera.transform.LookAt(menu.desiredCameraLookat);

        BuildHoliday(game, menu.buttonsContainer);
    }

    static void RegisterWorlds()
    {
        // Prefabs wait under an inactive holder, so they neither wake up nor go with a scene.
        GameObject assets = new GameObject("WorldAssets");
        assets.SetActive(false);
        for (int i = 0; i < achievementIds.Length; i++)
        {
            WorldType type = (WorldType)i;
            GameObject go = new GameObject(type.ToString());
            go.transform.SetParent(assets.transform, false);
            World world = go.AddComponent<World>();
            world.worldType = type;
            world.title = new TranslationReference("WorldTitle_" + type);
            world.info = new TranslationReference("WorldInfo_" + type);
            world.unlockRequirement = new TranslationReference("WorldUnlockBuy");
            world.achievementId = achievementIds[i];
            if (type == WorldType.Winter)
            {
                world.unlockRequirement = new TranslationReference("WorldUnlockDistance");
                world.unlockRequirementInsertNumber = 1000;
            }
            world.minimapMesh = new Mesh { name = "Minimap" + type };
            world.weathers[0].midday.settings.globalColoring = Color.white;
            Resources.Register("Worlds/" + type, go);
        }
    }

    /// <summary>
    /// The Japan holiday's gift menu, on from three days ago until five days on: seven gifts (coins,
    /// or a launch on the second and fifth), buy all, back, and its entrance on the world select.
    /// </summary>
    static void BuildHoliday(Game game, Transform entranceParent)
    {
        HolidayMenu.holidayType = HolidayMenu.HolidayType.JANPANHOLIDAY;
        DateTime today = UnbiasedTime.Now.Date;
        game.yodo1Control.janpanHolidayData = new[] { Date(today.AddDays(-3)), "JanpanHoliday", Date(today.AddDays(5)) };

        // Built inactive and woken once its fields are set, as a scene object is.
        GameObject go = new GameObject("HolidayMenu");
        go.SetActive(false);
        holiday = go.AddComponent<HolidayMenu>();
        MeshButton[] gifts = new MeshButton[7];
        for (int i = 0; i < gifts.Length; i++)
        {
            int index = i;
            gifts[i] = Button(go.transform, "HolidayGift" + (i + 1), () => holiday.GiveGift(index));
        }
        Set("AllGiftButtons", new System.Collections.Generic.List<MeshButton>(gifts));
        HolidayMenu.GiftType coin = HolidayMenu.GiftType.COIN, launch = HolidayMenu.GiftType.LAUNCHER;
        Set("AllGifts", new System.Collections.Generic.List<HolidayMenu.GiftType> { coin, launch, coin, coin, launch, coin, coin });
        Set("IAPPricePoints", new System.Collections.Generic.List<string> { "steppypants.iap_holiday_gifts_large", "steppypants.iap_holiday_gifts_cheap" });
        buyAll = Button(go.transform, "HolidayBuyAll", () => holiday.BuyAllItems()).gameObject;
        Set("PurchaseButton", buyAll);
        price = Text(buyAll.transform, "HolidayPrice");
        price.translationKey = new TranslationReference("HolidayPrice");
        Set("IAPPrice", price);
        nextGift = Text(go.transform, "HolidayNextGift");
        nextGift.translationKey = new TranslationReference("HolidayNextGift");
        Set("TimeTillGiftDisplay", nextGift);
        daysLeft = Text(go.transform, "HolidayDaysLeft");
        daysLeft.translationKey = new TranslationReference("LeftDays");
        Set("TimeTillEventEnd", daysLeft);
        Set("HolidayUpsellFrequency", 3);
        MeshButton back = Button(go.transform, "HolidayBack", () => holiday.IsInGameplay());
        back.respondToKey = KeyCode.Escape;
        game.yodo1Control.HolidayBackButton = back.gameObject;
        game.yodo1Control.holidayEntranceButton = Button(entranceParent, "HolidayEntrance", () => holiday.gotoHoliday()).gameObject;
        go.SetActive(true);
    }

    static string Date(DateTime date)
    {
        return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    // Sets a serialized private field, as the inspector does.
    static void Set(string field, object value)
    {
        typeof(HolidayMenu).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(holiday, value);
    }

    /// <summary>
    /// What the world select or the holiday menu shows, or null when neither is shown.
    /// </summary>
    public static string State()
    {
        Game game = Game.Instance;
        if (game != null && game.IsInWorldSelect && game.worldSelectMenu != null)
        {
            WorldSelectMenu menu = game.worldSelectMenu;
            Transform priceLabel = menu.playButton.transform.Find("Text");
            return string.Format(CultureInfo.InvariantCulture, "worlds: {0} title={1} info={2} play={3} price={4}",
                Shown(menu.worldCounterText, true), Shown(menu.worldTitleText, true), Shown(menu.worldInfoText, true),
                menu.playButton.icon != null ? menu.playButton.icon.name : "none",
                priceLabel != null ? Shown(priceLabel.GetComponent<FontRenderer>(), true) : "-");
        }
        if (game != null && game.IsInHolidayMenu && holiday != null)
        {
            string gifts = "";
            foreach (MeshButton gift in holiday.GetComponentsInChildren<MeshButton>())
            {
                if (gift.name.StartsWith("HolidayGift"))
                {
                    gifts += gift.name.Substring(11) + (gift.flashInvertColours ? "*" : "") + " ";
                }
            }
            return string.Format(CultureInfo.InvariantCulture, "holiday: gifts left {0}(* ready) next={1} ends={2} buy={3} coins={4}",
                gifts, Shown(nextGift), Shown(daysLeft), buyAll.activeSelf ? Shown(price) : "-", Inventory.Instance.Coins.Value);
        }
        return null;
    }
}
