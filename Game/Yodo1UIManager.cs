using System;
using UnityEngine;

/// <summary>
/// The publisher's extra UI state: the revives the player owns (a count of revive capsules and a
/// timer during which revives are free), the revive button of the death screen and the world
/// select's line with the free-revive time left. Made on first use if the scene has none.
/// </summary>
public class Yodo1UIManager : MonoBehaviour
{
    private static Yodo1UIManager instance;

    public static Yodo1UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Yodo1UIManager").AddComponent<Yodo1UIManager>();
            }
            return instance;
        }
    }

    public GameObject yodo1ReviveButton;
    public FontRenderer yodo1ReviveTimeText;

    // True while a revive is being bought from the death screen.
    public bool isPurchaseing;

    public InventoryItem Yodo1ReviveCount { get { return Inventory.Instance.GetItem("Yodo1ReviveCount", 0); } }

    // End of the free-revive time. Never set, it reads as long passed, so it gives no revive.
    public SavedDate Yodo1ReviveTime = new SavedDate { name = "Yodo1ReviveTime", defaultValue = new DateTime(2000, 1, 1) };

    void Awake()
    {
        instance = this;
    }

    public void updateYodo1ReviveButton(bool isShow)
    {
        if (yodo1ReviveButton != null)
        {
            yodo1ReviveButton.SetActive(isShow);
        }
    }

    /// <summary>
    /// The world select shows the free-revive time only while it runs.
    /// </summary>
    public void showYodo1ReviveTimeToSelectMenu()
    {
        if (yodo1ReviveTimeText != null)
        {
            yodo1ReviveTimeText.gameObject.SetActive(!Yodo1ReviveTime.HasBeenPassed);
        }
    }

    public void updateYodo1ReviveTimeTextToSelcetMenu()
    {
        showYodo1ReviveTimeToSelectMenu();
        if (yodo1ReviveTimeText != null && !Yodo1ReviveTime.HasBeenPassed)
        {
            TimeSpan left = Yodo1ReviveTime.TimeUntil;
            yodo1ReviveTimeText.SetActualText(string.Format(Strings.Yodo1TextReviveTime.Translation, string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds)));
        }
    }

    // The prize machine's launches of the day, capped at maxLauncherCount; the count
    // starts again on a new day.
    public int maxLauncherCount = 20;

    public InventoryItem Yodo1LauncherCount { get { return Inventory.Instance.GetItem("Yodo1LauncherCount", 0); } }

    public void InitYodo1Launcher()
    {
        if (Yodo1Control.isNewDay("Yodo1LauncherYear", "Yodo1LauncherMonth", "Yodo1LauncherDay"))
        {
            Yodo1LauncherCount.Value = 0;
        }
    }

    public void launcherCount()
    {
        Yodo1LauncherCount.Value++;
    }

    public bool isMaxLauncher()
    {
        return Yodo1LauncherCount.Value >= maxLauncherCount;
    }
}
