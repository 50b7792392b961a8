/*
 * Holds the shop's product catalogue and turns purchases into in-game rewards. Each product entry
 * derives from a serializable base class that reads its price from the purchasing inventory and
 * sorts its reward ids by prefix or substring. A preview struct swaps a shown model between its
 * normal and alternate materials. A ScriptableObject loaded from Resources keeps two arrays: the
 * serialized catalogue, and a working array that ReBuild and Dispose narrow, InitializeData
 * resets, and GetIapInfos refills from the full list. A purchase is looked up by exact product id
 * in the full array, then granted as revive counts, revive time, coins, map achievements or
 * character slices.
 */
using System;
using System.Linq;
using Valdedor.LiveOps.Entity;
using UnityEngine;
using System.Collections.Generic;
using Valdedor;
using Valdedor.Purchasing;

/// <summary>
/// A spawned preview of one product: the info it shows, the instantiated object, and per-mesh
/// material trackers used to recolour it.
/// </summary>
public struct Yodo1ShopPreviewInfo
{
    public Yodo1ShopInfoBase info;
    public GameObject shop;
    public List<Yodo1ShopMaterialTracker> trackers;
    public bool slideOffWithMenu;
    public bool scaleInOnBody;

    /// <summary>
    /// Destroys the preview object if one exists, then empties the tracker list; trackers must not
    /// be null or the Clear call throws. Info and the two flags are left as they are.
    /// </summary>
    public void Clear()
    {
        if (shop != null)
        {
            Utils.DestroyObject(shop, true);
        }

        trackers.Clear();
    }

    /// <summary>
    /// Purchased products, and unlocked ones while shouldFlash is true, get each tracker's normal
    /// materials; all others get the alternate set. The base class reports neither purchased nor
    /// locked, so for it this shows normal materials only while flashing.
    /// </summary>
    public void SetColour(bool shouldFlash)
    {
        if (info.IsPurchased() || (shouldFlash && !info.IsLocked()))
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                trackers[i].mesh.materials = trackers[i].materials;
            }
        }
        else
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                trackers[i].mesh.materials = trackers[i].alternate;
            }
        }
    }
}

[Serializable]
public class Yodo1ShopInfoBase
{
    public string productId;
    public GameObject prefab;
    public List<Yodo1ShopRewardInfo> rewardInfos;
    public bool isNative = true;
    public LiveOpsPackageData.GITFTYPE giftType; //iap类型
    public string eventName; //子事件的名字，比如childEvent_20220821_season4
    public string title; //Main Title of the Product to be shown to the player
    public string description; //Description of the Product to be shown to the player (Optional)
    public string startTime;
    public string endTime;

    public string locked; //是否需要解锁 ,解锁条件
    public TranslationReference lockDesc; //任务条件文本

    public int coins;
    public bool isShowDesk = false;
    public bool isShowChest = false;
    public bool isShowBadge = false;

    /// <summary>
    /// Cache for the inventory product matching productId, filled on first read.
    /// </summary>
    private Valdedor.Purchasing.Product _productData;
    private Valdedor.Purchasing.Product productData
    {
        // A null lookup result is not cached, so the inventory is queried again on each read until
        // it finds the product.
        get
        {
            if (_productData == null)
            {
                _productData = Inventory.GetProduct(productId);
            }

            return _productData;
        }
    }

    public virtual bool IsLocked()
    {
        return false;
    }

    public virtual bool IsPurchased()
    {
        return false;
    }

    /// <summary>
    /// Hands the cached product to the inventory purchase call; if the product was never found,
    /// null is passed on.
    /// </summary>
    public virtual void Purchase()
    {
        Inventory.Instance.PurchaseProduct(productData, null);
    }

    /// <summary>
    /// Looks only at the coins field, not at reward entries whose id mentions coins.
    /// </summary>
    public virtual bool HasCoin()
    {
        return coins > 0;
    }

    /// <summary>
    /// Case-insensitive substring test, so any reward id containing "revive" counts; rewardInfos
    /// must be non-null or the foreach throws.
    /// </summary>
    public virtual bool HasRevived()
    {
        foreach (var info in rewardInfos)
        {
            if (info.rewardId.ToLower().Contains("revive"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same substring test as HasRevived, for "badge".
    /// </summary>
    public virtual bool HasBadge()
    {
        foreach (var info in rewardInfos)
        {
            if (info.rewardId.ToLower().Contains("badge"))
            {
                return true;
            }
        }

        return false;
    }

    public virtual string GetPriceDisplay()
    {
        // Falls back to an empty string when the product is unknown or has no localized price.
        if (productData == null || string.IsNullOrEmpty(productData.metadata.localizedPriceString))
        {
            return String.Empty;
        }
        return productData.metadata.localizedPriceString;
    }

    /// <summary>
    /// Reports whether any slice covered by this product's character reward already holds -1, the
    /// value HandleCharacterPurchase writes into unlockedValue. Consumable products, a missing
    /// reward list, or no character-like reward id all give false.
    /// </summary>
    public bool SliceIsUnlock()
    {
        if (productData == null)
            return false;
        if (productData.productData != null &&
            productData.productData.ProductType == Yodo1U3dProductData.ProductTypeEnum.Consumables)
        {
            return false;
        }

        if (rewardInfos == null)
            return false;

        string rewardId = string.Empty;
        // There is no break here, so when several ids start with "c_" or "packs." the last one in
        // the list is the one checked.
        foreach (var info in rewardInfos)
        {
            if (info.rewardId.StartsWith("c_") || info.rewardId.StartsWith("packs."))
            {
                rewardId = info.rewardId;
            }
        }

        if (Utils.IsNullOrEmpty(rewardId))
            return false;
        var global = GlobalReferences.Instance;
        // The first character whose base product name prefixes the id decides the answer; later
        // characters are never tried, even if no combination name matches.
        foreach (var character in global.characters)
        {
            string priductName = character.baseProductName;
            if (rewardId.StartsWith(priductName))
            {
                // Index 0 is skipped because its bit pattern selects no slice.
                for (int i = 1; i < character.lockedCombinationProductNames.Length; i++)
                {
                    if (rewardId == character.lockedCombinationProductNames[i])
                    {
                        // The combination index is read as a bitmask over the three slice types:
                        // index 5 (binary 101) covers slice types 0 and 2, and index 3 covers 0
                        // and 1.
                        for (int j = 0; j < 3; j++)
                            if ((i & (1 << j)) > 0)
                            {
                                CharacterSliceProperties prop = character.GetPropertiesForSliceType((CharacterSlice.Type)j);
                                if (prop.unlockedValue.Value == -1)
                                {
                                    return true;
                                }
                            }

                        return false;
                    }
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any reward id uses the character prefixes that SliceIsUnlock and the purchase
    /// handler also treat as characters.
    /// </summary>
    public bool HasCharacter()
    {
        foreach (var info in rewardInfos)
        {
            if (info.rewardId.StartsWith("c_") || info.rewardId.StartsWith("packs."))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Badge asset names are matched after stripping every character outside 0-9, A-Z and a-z, so
    /// an asset named "Gold-Star 2" matches badgeName "GoldStar2"; badgeName itself is compared
    /// unstripped and case-sensitively. The first match is instantiated under tf, keeping its local
    /// transform, and moved to the Default layer; no match does nothing.
    /// </summary>
    public void CreateBadge(string badgeName, Transform tf)
    {
        if (Utils.IsNullOrEmpty(badgeName) || tf == null) return;
        foreach (var badgeInfo in CharacterBadgeProperty.Instance.badges)
        {
            var name =
                System.Text.RegularExpressions.Regex.Replace(badgeInfo.name, "[^0-9A-Za-z]",
                    string.Empty);
            if (name.Equals(badgeName))
            {
                var badge = GameObject.Instantiate(badgeInfo.prefab, tf, false);
                badge.layer = (int) Layers.Default;
                break;
            }
        }
    }
    
    /// <summary>
    /// Uses the same name matching as CreateBadge and returns the first matching prefab or null;
    /// each comparison is logged.
    /// </summary>
    public GameObject GetBadgePrefab(string badgeName)
    {
        if (Utils.IsNullOrEmpty(badgeName)) return null;

        foreach (var badgeInfo in CharacterBadgeProperty.Instance.badges)
        {
            var name =
                System.Text.RegularExpressions.Regex.Replace(badgeInfo.name, "[^0-9A-Za-z]",
                    string.Empty);
            Debug.Log("~~~ " + name + " " + badgeName);
            if (name.Equals(badgeName))
            {
                return badgeInfo.prefab;
            }
        }

        return null;
    }
}

[CreateAssetMenu]
public class Yodo1ShopProperty : ScriptableObject
{
    private static Yodo1ShopProperty instance = null;

    public static Yodo1ShopProperty Instance
    {
        get
        {
            // Loads on first access; if the asset is missing, Instance returns null and the load
            // is retried on the next access.
            if (instance == null)
            {
                instance = Resources.Load<Yodo1ShopProperty>("Valdedor/Config/Yodo1ShopProperty");
            }
            return instance;
        }
    }

    /// <summary>
    /// The full catalogue as set in the asset. GetShopInfo and InitializeData read this array, not
    /// the filtered one.
    /// </summary>
    public Yodo1ShopIAPInfo[] iapInfos = new Yodo1ShopIAPInfo[0]; //所有商品 iap
    /// <summary>
    /// Working view of the catalogue that ReBuild and Dispose replace with narrowed copies.
    /// </summary>
    private Yodo1ShopIAPInfo[] _iapInfos;

    public Yodo1ShopIAPInfo[] GetIapInfos()
    {
        // When Utils.IsNullOrEmpty reports the working array null or empty, it is pointed back at
        // the full array. After InitializeData, or after a filter that removes every entry,
        // callers therefore see the whole catalogue again.
        if (Utils.IsNullOrEmpty(_iapInfos))
        {
            _iapInfos = iapInfos;
        }

        return _iapInfos;
    }

    public void ReBuild()
    {
        // Filtering runs only while the cooldown TimeSpan is negative; otherwise the working array
        // stays unchanged.
        if (Game.Instance.yodo1Control.showNewYearCooldownTime.TotalMilliseconds < 0)
        {
            // The first pass counts excluded entries so the result can be allocated at its exact
            // size: 10 entries with 2 excluded give an 8-element array in the same order. The
            // exclusion check must give the same answer in both passes, or the copy overruns or
            // leaves null slots.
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
    /// Drops every entry whose IsPurchased is true from the working array, using the same
    /// count-then-copy passes as ReBuild, so IsPurchased must not change between the passes. Called
    /// after ReBuild, it filters the already narrowed array.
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
        // Clearing the working array first makes the next GetIapInfos start from the full
        // catalogue again.
        _iapInfos = null;
        for (int i = 0; i < iapInfos.Length; i++)
        {
            var tempInfo = iapInfos[i];
            var productType = Valdedor.Purchasing.ProductType.NonConsumable; //产品不消费
            // Ids containing "revive" in any case are registered as consumable, for example
            // "iap_revive_capsule_10"; every other id is non-consumable.
            if (tempInfo.productId.ToLower().Contains("revive"))
            {
                productType = Valdedor.Purchasing.ProductType.Consumable;
            }

            // Each product gets one store id, built from a fixed prefix plus its product id.
            builder.AddProduct(tempInfo.productId, productType, new IDs
            {
                "steppypants." + tempInfo.productId
            });
        }
    }

    /// <summary>
    /// Only ids starting with "iap" are searched, by exact match in the full catalogue, so entries
    /// filtered out of the working array are still found. Null, empty or other ids give null.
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
    /// Marks the slices of a character combination as bought by writing -1 into their
    /// unlockedValue, using the same bitmask reading as SliceIsUnlock. The break leaves only the
    /// combination loop, so every other character whose base name also prefixes the id is checked
    /// too. An id that matches no combination changes nothing.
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
        // Grants a completed purchase. Unknown products are logged and skipped, revive products
        // are first granted by their own product id, and then every reward entry of the product is
        // granted.
        Debug.Log("HandleShopPurchase purchasedProduct : " + purchasedProduct + "###");
        Yodo1ShopInfoBase infoBase = GetShopInfo(purchasedProduct);
        if (infoBase == null)
        {
            Debug.Log("HandleShopPurchase infoBase is null");
            return;
        }

        // Capsules add 10 or 50 revives; potions add one hour or one day of revive time. An
        // expired timer restarts from the full span and a running one is extended, so 20 minutes
        // left plus potion_1 gives 1 hour 20 minutes.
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

        Debug.Log("~~infoBase.rewardInfos.Count: " + infoBase.rewardInfos.Count);
        // This is an else-if chain, so each entry takes only the first branch it matches. Anything
        // containing "coin" is taken first of all, and "revivetime" and "revivecount" are tested
        // exactly before the general "revive" branch.
        for (int i = 0; i < infoBase.rewardInfos.Count; i++)
        {
            Yodo1ShopRewardInfo info = infoBase.rewardInfos[i];
            Debug.Log("~~~ reward:" + info.rewardId + "  count: " + info.count);
            // Substring match: any id containing "coin" adds its count to the inventory coins.
            if (info.rewardId.Contains("coin"))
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
                // Adds the entry's count, so count 5 gives 5 more revives.
                Yodo1UIManager.Instance.Yodo1ReviveCount.Value += info.count;
            }
            else if (info.rewardId.Equals("map_1"))
            {
                // Map rewards unlock a world by setting its achievement's saved flag; if the world
                // is not found, the entry is skipped.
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
        }

        Debug.LogFormat("Yodo1ShopProperty->PurchaseSuccess : {0}", purchasedProduct);
    }

    public void Init()
    {
        // The menu is created and registered on Game.Instance before the buttons are added.
        AddShopUIPrefab();
        AddShopButton();
    }

    private void AddShopUIPrefab()
    {
        // Instantiates the shop menu prefab under the game's root transform, keeping its local
        // layout, and stores its menu component on Game.Instance; the stored value is null if the
        // prefab lacks that component.
        var shopSelectMenu = Resources.Load<GameObject>("Valdedor/UI/Shop/ShopSelectMenu");
        var menu = GameObject.Instantiate(shopSelectMenu);
        menu.transform.SetParent(Game.Instance.rootTransform, false);
        Game.Instance.yodo1ShopSelectMenu = menu.GetComponent<Yodo1ShopSelectMenu>();
    }

    private void AddShopButton()
    {
        // Places one instance of the same shop button prefab in each of three containers: world
        // select, the main bottom buttons, and the character turntable's bottom buttons.
        var shopButton = Resources.Load<GameObject>("Valdedor/UI/Shop/ShopButton");
        var button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.worldSelectMenu.buttonsContainer, false);

        button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.mainButtons.bottomButtons, false);

        button = GameObject.Instantiate(shopButton);
        button.transform.SetParent(Game.Instance.characterTurnTable.bottomButtons.transform, false);
    }
}
