using UnityEngine;

/// <summary>
/// The game's rewarded videos: shows one for a placement through the game's ads and, when it has
/// been watched to the end, gives that placement's reward.
/// </summary>
public class Yodo1AdManager : MonoBehaviour
{
    public static Yodo1AdManager instance;

    // A double-presents video was watched: the run's presents count twice.
    public bool isActivityDoublePresent;

    string currentPlacement;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SteppyAds.Initialise();
    }

    public void showVideo(string placement)
    {
        currentPlacement = placement;
        if (!SteppyAds.ShowIncentivised(OnVideoEvent))
        {
            OnVideoEvent(Yodo1U3dAds.AdEventClose, null);
        }
    }

    void OnVideoEvent(string state, string tag)
    {
        Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
        if (state == Yodo1U3dAds.AdEventFinish)
        {
            Debug.Log("Reward for " + currentPlacement);
            switch (currentPlacement)
            {
                case "ADPOSITION_ACTIVITY_REVIVE":
                    // The run goes on, with the budget that watchAd gave.
                    activity.isWatching = false;
                    activity.playerDied = false;
                    Game.Instance.IsInGameplay = true;
                    BiPed.Instance.StartRevive();
                    break;
                case "ADPOSITION_ACTIVITY_DOUBLE":
                    isActivityDoublePresent = true;
                    activity.yodo1ActivityEndView.RefreshEndViewWinOrFailTitle(activity.isWon);
                    break;
                case "ADPOSITION_ACTIVITY_PLAYCOUNT":
                    Inventory.Instance.Yodo1ActivityPlayCounts.Value = Game.Instance.yodo1Control.activityPlayCount;
                    activity.RefreshActivityCooldownTime();
                    break;
                case "ADPOSITION_GACHA":
                    // The prize machine's free launch.
                    Game.Instance.launcherMachine.Yodo1PurchaseLaunch();
                    break;
            }
            currentPlacement = null;
        }
        else if (state == Yodo1U3dAds.AdEventClose)
        {
            // Closed before the end: no reward.
            activity.isWatching = false;
            currentPlacement = null;
        }
    }

    // World select's gacha ad button: a free launch for a video, shown while one is ready.
    public GameObject gachaAdButtonMenu;

    public void showGachaAdButtonMenu()
    {
        if (gachaAdButtonMenu != null)
        {
            gachaAdButtonMenu.SetActive(true);
        }
    }

    public void refreshGachaAdButtonMenu()
    {
        if (gachaAdButtonMenu != null)
        {
            gachaAdButtonMenu.SetActive(SteppyAds.IsIncentivisedAvailable());
        }
    }

    // The prize machine's ad buttons for a free launch (one on the machine,
    // one with a repeat prize, to try again) and whether the running launch is such a free one.
    // A button shows while an ad is ready, and hides while a launch runs.
    public GameObject adButtonObj;
    public GameObject adButtonRetryObj;
    public bool isYodo1PurchaseLaunch;

    public void showGachaAdButton()
    {
        adButtonObj.transform.parent.gameObject.SetActive(true);
    }

    public void showGachaAdButtonRetry()
    {
        adButtonRetryObj.transform.parent.gameObject.SetActive(true);
    }

    public void refreshGachaAdButton()
    {
        adButtonObj.SetActive(Yodo1Control.VideoIsReady());
    }

    public void refreshGachaAdButtonRetry()
    {
        adButtonRetryObj.SetActive(Yodo1Control.VideoIsReady());
    }

    public void controlGachaAdButtonObj(bool show)
    {
        adButtonObj.SetActive(show);
        adButtonRetryObj.SetActive(show);
    }
}
