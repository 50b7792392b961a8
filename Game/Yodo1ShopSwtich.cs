/*
 * Tracks which of two shop tabs is selected: the press handlers set the tab and then fire the
 * assigned callback, and each frame Update shows only the button that switches to the other tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class Yodo1ShopSwtich : MonoBehaviour
{
    public enum Yodo1ShopType
    {
        Coin,
        Gift
    };

    /// <summary>
    /// Starts on Coin, so before any press only giftButton is shown.
    /// </summary>
    private Yodo1ShopType shopType = Yodo1ShopType.Coin;

    public MeshButton coinButton;

    public MeshButton giftButton;

    public Button.ButtonClickedEvent onLaterExecuteCallBack;

    public void OnCoinPressed()
    {
        shopType = Yodo1ShopType.Coin;
        onLaterExecuteCallBack.Invoke();
    }

    public void OnGiftPressed()
    {
        shopType = Yodo1ShopType.Gift;
        onLaterExecuteCallBack.Invoke();
    }

    public bool IsShopType(Yodo1ShopType type)
    {
        return shopType == type;
    }

    public void Update()
    {
        // Each button is shown only while the other tab is active.
        coinButton.gameObject.SetActive(shopType == Yodo1ShopType.Gift);
        giftButton.gameObject.SetActive(shopType == Yodo1ShopType.Coin);
    }
}
