// Build placeholders, not game code: stand in for classes that other branches bring into the build
// (shop, J25: Yodo1UIManager, Yodo1ShopPropertyLiveOPS with its Yodo1ShopIAPInfo, the billing SDK's
// Product; activity, J27: Yodo1AdManager), so that WorldSelectMenu.cs and HolidayMenu.cs compile.
// Only the members those files call. Delete each when the real class is added.
namespace Valdedor.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public string id;
        public ProductMetadata metadata = new ProductMetadata();
    }
}

public class Yodo1UIManager : Yodo1Singleton<Yodo1UIManager>
{
    public void showYodo1ReviveTimeToSelectMenu()
    {
    }

    public void updateYodo1ReviveTimeTextToSelcetMenu()
    {
    }
}

public class Yodo1ShopIAPInfo
{
    public bool IsPurchased()
    {
        return false;
    }
}

public class Yodo1ShopPropertyLiveOPS : Yodo1Singleton<Yodo1ShopPropertyLiveOPS>
{
    public Yodo1ShopIAPInfo GetShopInfo2(string id)
    {
        return null;
    }
}

// Stands in for 001_LiveOps/src/Yodo1AdManager.cs (activity, J27) until it joins the build.
public class Yodo1AdManager : UnityEngine.MonoBehaviour
{
    public static Yodo1AdManager instance;

    void Awake()
    {
        instance = this;
    }

    public void showGachaAdButtonMenu()
    {
    }

    public void refreshGachaAdButtonMenu()
    {
    }
}
