// Build placeholders, not game code: stand in for classes that other branches bring into the build
// (activity, J27: Yodo1AdManager), so that WorldSelectMenu.cs and HolidayMenu.cs compile.
// Only the members those files call. Delete each when the real class is added.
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

    // Prize machine (issue 10): the machine's ad buttons for a free launch (one on the machine,
    // one with a repeat prize, to try again) and whether the running launch is such a free one.
    // A button shows while an ad is ready, and hides while a launch runs.
    public UnityEngine.GameObject adButtonObj;
    public UnityEngine.GameObject adButtonRetryObj;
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
