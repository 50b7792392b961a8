/*
 * A singleton that serves the shop catalogue for live-ops use and turns purchases into rewards.
 * Init builds the shop menu and buttons, takes the product array from the Resources-loaded shop
 * asset (sharing that array, not copying it), and registers every product with a new purchasing
 * configuration builder. The working array follows the same rules as in the asset class:
 * GetIapInfos refills it from the full array, ReBuild and Dispose narrow it, and InitializeData
 * resets it. Its purchase handler also grants the product's coins field, matches coin rewards only
 * by the exact id "coin", and grants "b_" badge rewards as inventory items.
 */
using System;
using System.Linq;
using UnityEngine;
using Valdedor;
using Valdedor.LiveOps.Entity;
using Valdedor.Purchasing;

[CreateAssetMenu]
public class Yodo1ShopPropertyLiveOPS : Yodo1Singleton<Yodo1ShopPropertyLiveOPS>
{
    /// <summary>
    /// Assigned from the shop asset in Init, after which both objects refer to the same array.
    /// </summary>
    public Yodo1ShopIAPInfo[] iapInfos; //所有商品 iap

    /// <summary>
    /// Public, so other code can set the working array directly; GetIapInfos restores the full
    /// array when this is reported null or empty.
    /// </summary>
    public Yodo1ShopIAPInfo[] _iapInfos;

    public Yodo1ShopIAPInfo[] GetIapInfos()
    {
        if (Utils.IsNullOrEmpty(_iapInfos))
        {
            _iapInfos = iapInfos;
        }

        return _iapInfos;
    }

    public void ReBuild()
    {
        // Only while the cooldown is negative are entries flagged by the exclusion check removed,
        // using a count pass followed by an exact-size copy that keeps order.
        if (Game.Instance.yodo1Control.showNewYearCooldownTime.TotalMilliseconds < 0)
        {
            int count = 0;
            for (int i = 0; i < GetIapInfos().Length; i++)
            {
                if (Game.Instance.yodo1Control.isExclusionLimitCharacterName(GetIapInfos()[i].productId))
                    count++;
            }

            int resultCount = GetIapInfos().Length - count;
            Yodo1ShopIAPInfo[] tempIapInfos = new Yodo1ShopIAPInfo[resultCount];
            int inputCount = 0;
            foreach (var iapInfo in GetIapInfos())
            {
                if (Game.Instance.yodo1Control.isExclusionLimitCharacterName(iapInfo.productId))
                    continue;
                else
                {
                    tempIapInfos[inputCount] = iapInfo;
                    inputCount++;
                }
            }

            _iapInfos = tempIapInfos;
        }
    }
    
    /// <summary>
    /// Removes purchased entries from the working array. IsPurchased is called twice per entry and
    /// must give the same answer both times, or the copy overruns or leaves null slots.
    /// </summary>
    public void Dispose()
    {
        int count = 0;
        foreach (var iapInfo in GetIapInfos())
        {
            if (iapInfo.IsPurchased())
                count++;
        }

        int resultCount = GetIapInfos().Length - count;
        Yodo1ShopIAPInfo[] tempInfo = new Yodo1ShopIAPInfo[resultCount];
        int inputCount = 0;
        foreach (var iapInfo in GetIapInfos())
        {
            if (iapInfo.IsPurchased())
            {
                continue;
            }
            else
            {
                tempInfo[inputCount] = iapInfo;
                inputCount++;
            }
        }

        _iapInfos = tempInfo;
    }

    public void InitializeData(ref ConfigurationBuilder builder)
    {
        // Resetting the working array makes the next GetIapInfos return the full catalogue.
        _iapInfos = null;
        for (int i = 0; i < iapInfos.Length; i++)
        {
            var tempInfo = iapInfos[i];
            var productType = Valdedor.Purchasing.ProductType.NonConsumable; //产品不消费
            // Case-insensitive: "revive" anywhere in the id makes the product consumable, and all
            // others are non-consumable; each is registered under a fixed prefix plus its id.
            if (tempInfo.productId.ToLower().Contains("revive"))
            {
                productType = Valdedor.Purchasing.ProductType.Consumable;
            }

            builder.AddProduct(tempInfo.productId, productType, new IDs
            {
                "steppypants." + tempInfo.productId
            });
        }
    }

    /// <summary>
    /// Exact-id search over the full array, for ids starting with "iap" only; returns the base type
    /// that HandleShopPurchase works with.
    /// </summary>
    public Yodo1ShopInfoBase GetShopInfo(string purchasedProduct)
    {
        if (string.IsNullOrEmpty(purchasedProduct))
        {
            return null;
        }

        if (purchasedProduct.StartsWith("iap"))
        {
            for (int i = 0; i < iapInfos.Length; i++)
            {
                if (iapInfos[i].productId.Equals(purchasedProduct))
                {
                    return iapInfos[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Performs the same search as GetShopInfo, but also returns null when the array is missing,
    /// and yields the IAP entry type.
    /// </summary>
    public Yodo1ShopIAPInfo GetShopInfo2(string purchasedProduct)
    {
        if (string.IsNullOrEmpty(purchasedProduct) || iapInfos == null)
        {
            return null;
        }

        if (purchasedProduct.StartsWith("iap"))
        {
            for (int i = 0; i < iapInfos.Length; i++)
            {
                if (iapInfos[i].productId.Equals(purchasedProduct))
                {
                    return iapInfos[i];
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Writes -1 into unlockedValue of each slice whose bit is set in the matched combination
    /// index; index 6 (binary 110) covers slice types 1 and 2. Index 0 is skipped, and other
    /// characters are still checked after a match.
    /// </summary>
    public void HandleCharacterPurchase(string purchasedProduct)
    {
        var global = GlobalReferences.Instance;
        foreach (var character in global.characters)
        {
            string priductName = character.baseProductName;
            if (purchasedProduct.StartsWith(priductName))
            {
                for (int i = 1; i < character.lockedCombinationProductNames.Length; i++)
                {
                    if (purchasedProduct == character.lockedCombinationProductNames[i])
                    {
                        for (int j = 0; j < 3; j++)
                            if ((i & (1 << j)) > 0)
                            {
                                CharacterSliceProperties prop =
                                    character.GetPropertiesForSliceType((CharacterSlice.Type) j);
                                prop.unlockedValue.Value = -1;
                            }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 购买IAP
    /// </summary>
    /// <param name="purchasedProduct"></param>
    public void HandleShopPurchase(string purchasedProduct, Valdedor.Purchasing.Product product)
    {
        // Unknown products are logged and ignored. Otherwise revive products are granted by their
        // own id, then the coins field, then each reward entry.
        Debug.Log("HandleShopPurchase purchasedProduct : " + purchasedProduct + "###");
        Yodo1ShopInfoBase infoBase = GetShopInfo(purchasedProduct);
        if (infoBase == null)
        {
            Debug.Log("HandleShopPurchase infoBase is null");
            return;
        }

        if (purchasedProduct.StartsWith("iap_revive"))
        {
            if (purchasedProduct.Equals("iap_revive_capsule_10"))
            {
                Yodo1UIManager.Instance.Yodo1ReviveCount.Value += 10;
            }
            else if (purchasedProduct.Equals("iap_revive_capsule_50"))
            {
                Yodo1UIManager.Instance.Yodo1ReviveCount.Value += 50;
            }
            else if (purchasedProduct.Equals("iap_revive_potion_1"))
            {
                // A running revive timer is extended by the potion's span, while an expired one
                // restarts from it.
                if (Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromHours(1);
                }
                else
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil += TimeSpan.FromHours(1);
                }
            }
            else if (purchasedProduct.Equals("iap_revive_potion_24"))
            {
                if (Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromDays(1);
                }
                else
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil += TimeSpan.FromDays(1);
                }
            }
        }

        // Granted in addition to any "coin" reward entries: coins 100 plus a "coin" entry with
        // count 50 adds 150.
        if (infoBase.coins > 0)
        {
            Inventory.Instance.Coins.Value += infoBase.coins;
        }

        for (int i = 0; i < infoBase.rewardInfos.Count; i++)
        {
            Yodo1ShopRewardInfo info = infoBase.rewardInfos[i];
            // Exact match only, so an id such as "coins" takes none of the coin branches.
            if (info.rewardId.Equals("coin"))
            {
                Inventory.Instance.Coins.Value += info.count;
            }
            else if (info.rewardId.StartsWith("c_") || info.rewardId.StartsWith("packs."))
            {
                HandleCharacterPurchase(info.rewardId);
            }
            else if (info.rewardId.Equals("revivetime"))
            {
                if (Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromHours(1);
                }
                else
                {
                    Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil += TimeSpan.FromHours(1);
                }
            }
            else if (info.rewardId.Equals("revivecount"))
            {
                Yodo1UIManager.Instance.Yodo1ReviveCount.Value += info.count;
            }
            else if (info.rewardId.Equals("map_1"))
            {
                World temp = World.GetWorldForType(WorldType.Lava);
                if (temp != null)
                {
                    Achievements.Instance.GetAchievementById(temp.achievementId).unlockedSaveValue.Bool = true;
                }
            }
            else if (info.rewardId.Equals("map_2"))
            {
                World temp = World.GetWorldForType(WorldType.Holiday);
                if (temp != null)
                {
                    Achievements.Instance.GetAchievementById(temp.achievementId).unlockedSaveValue.Bool = true;
                }
            }
            else if (info.rewardId.Contains("revive"))
            {
                // Only the four named revive products grant anything in this branch.
                if (info.rewardId.Equals("iap_revive_capsule_10"))
                {
                    Yodo1UIManager.Instance.Yodo1ReviveCount.Value += 10;
                }
                else if (info.rewardId.Equals("iap_revive_capsule_50"))
                {
                    Yodo1UIManager.Instance.Yodo1ReviveCount.Value += 50;
                }
                else if (info.rewardId.Equals("iap_revive_potion_1"))
                {
                    if (Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
                    {
                        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromHours(1);
                    }
                    else
                    {
                        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil += TimeSpan.FromHours(1);
                    }
                }
                else if (info.rewardId.Equals("iap_revive_potion_24"))
                {
                    if (Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
                    {
                        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil = TimeSpan.FromDays(1);
                    }
                    else
                    {
                        Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil += TimeSpan.FromDays(1);
                    }
                }
            }
            else if (info.rewardId.StartsWith("b_"))
            {
                // Badge rewards use the text between the first and second underscore, so
                // "b_gold_1" gives "gold". That text and each badge asset name are stripped of
                // characters outside 0-9, A-Z and a-z before an exact, case-sensitive comparison.
                // The first match sets the inventory item "badge." plus the unstripped asset name
                // to true; no match grants nothing.
                var name =
                    System.Text.RegularExpressions.Regex.Replace(info.rewardId.Split('_')[1], "[^0-9A-Za-z]",
                        string.Empty);
                foreach (var badgeInfo in CharacterBadgeProperty.Instance.badges)
                {
                    var name2 =
                        System.Text.RegularExpressions.Regex.Replace(badgeInfo.name, "[^0-9A-Za-z]",
                            string.Empty);
                    if (name2.Equals(name))
                    {
                        Inventory.Instance.GetItem("badge." + badgeInfo.name, 0).Bool = true;
                        break;
                    }
                }
            }
        }

        Debug.LogFormat("Yodo1ShopProperty->PurchaseSuccess : {0}", purchasedProduct);
    }

    public void Init()
    {
        // The UI is built first. The product array is then taken from the shop asset, so
        // InitializeData registers the same products with a builder made from the standard
        // purchasing module.
        AddShopUIPrefab();
        AddShopButton();
        iapInfos = Yodo1ShopProperty.Instance.iapInfos;
        ConfigurationBuilder builder =
            ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        InitializeData(ref builder);
    }

    private void AddShopUIPrefab()
    {
        // Instantiates the menu under the root transform, keeping its local layout, and stores its
        // menu component on Game.Instance, where the shop selectable reads it.
        var shopSelectMenu = Resources.Load<GameObject>("Valdedor/UI/Shop/ShopSelectMenu");
        var menu = GameObject.Instantiate(shopSelectMenu);
        menu.transform.SetParent(Game.Instance.rootTransform, false);
        Game.Instance.yodo1ShopSelectMenu = menu.GetComponent<Yodo1ShopSelectMenu>();
    }

    private void AddShopButton()
    {
        // Adds the same shop button prefab to the world-select, main and character-turntable
        // button containers.
        var shopButton = Resources.Load<GameObject>("Valdedor/UI/Shop/ShopButton");
        var button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.worldSelectMenu.buttonsContainer, false);

        button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.mainButtons.bottomButtons, false);

        button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.characterTurnTable.bottomButtons.transform, false);
    }
}
