using System;
using UnityEngine;

/// <summary>
/// The publisher's extra UI state: the revives the player owns (a count of revive capsules and a
/// timer during which revives are free) and the revive button of the death screen.
/// </summary>
public class Yodo1UIManager : MonoBehaviour
{
    public static Yodo1UIManager Instance { get; private set; }

    public GameObject yodo1ReviveButton;

    // True while a revive is being bought from the death screen.
    public bool isPurchaseing;

    public InventoryItem Yodo1ReviveCount { get { return Inventory.Instance.GetItem("Yodo1ReviveCount", 0); } }

    // End of the free-revive time. Never set, it reads as long passed, so it gives no revive.
    public SavedDate Yodo1ReviveTime = new SavedDate { name = "Yodo1ReviveTime", defaultValue = new DateTime(2000, 1, 1) };

    void Awake()
    {
        Instance = this;
    }

    public void updateYodo1ReviveButton(bool isShow)
    {
        if (yodo1ReviveButton != null)
        {
            yodo1ReviveButton.SetActive(isShow);
        }
    }
}
