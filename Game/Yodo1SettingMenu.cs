using UnityEngine;

/// <summary>
/// The publisher's settings and tips popups. The prize machine's tip opens over the machine; while
/// it is open, back closes it instead of leaving the screen.
/// </summary>
public class Yodo1SettingMenu : Yodo1Singleton<Yodo1SettingMenu>
{
    public GameObject launcherTipPopup;

    public void openLauncherTip()
    {
        if (launcherTipPopup != null)
        {
            launcherTipPopup.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the open popup, if any: true when one was closed.
    /// </summary>
    public bool isClosePopup()
    {
        if (launcherTipPopup != null && launcherTipPopup.activeSelf)
        {
            launcherTipPopup.SetActive(false);
            return true;
        }
        return false;
    }
}
