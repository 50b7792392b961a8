using UnityEngine;

/// <summary>
/// The main menu's buttons, shown between runs: the prize machine, the world (mode) select and the
/// free gift.
/// </summary>
public class MainButtons : MonoBehaviour
{
    public static MainButtons Instance { get; private set; }

    public Transform mainMenuCanvas;
    // The row of buttons at the bottom of the main menu.
    public Transform bottomButtons;
    // Coins in a free gift, and the wait until the next one.
    public int freeGiftCoins = 100;
    public float hoursBetweenFreeGifts = 6f;

    void Awake()
    {
        Instance = this;
    }

    public void WinAPrizeButtonPressed()
    {
        Game.Instance.IsInLauncherSelect = true;
    }

    public void ModeSelectButtonPressed()
    {
        Game.Instance.IsInWorldSelect = true;
    }

    /// <summary>
    /// Pays the free gift's coins once its wait is over and starts the next wait; a gift from
    /// elsewhere (ignoreWait, the holiday gifts) is paid at once and leaves the wait alone.
    /// </summary>
    public void OpenFreeGift(bool ignoreWait = false)
    {
        if (!ignoreWait)
        {
            if (!Inventory.CanOpenNextFreeGift)
            {
                return;
            }
            Inventory.Instance.NextFreeGiftTime.TimeUntil = System.TimeSpan.FromHours(hoursBetweenFreeGifts);
        }
        int coins = deliveryTruck.TakeCoinAmount(freeGiftCoins);
        Inventory.Instance.Coins.Value += coins;
        Debug.Log("Free gift: " + coins + " coins");
    }

    // Brings the free gift's coins; a holiday gift sets its own amount.
    public DeliveryTruck deliveryTruck = new DeliveryTruck();

    /// <summary>
    /// The scale of a button coming in: 0 out, 1 in, eased.
    /// </summary>
    public Vector3 GetScaleForInAmount(float inAmount)
    {
        return Vector3.one * Game.GetDistanceForTime(inAmount);
    }
}
