using UnityEngine;

/// <summary>
/// The board shown at the start of a run in a new world. In the activity world its title tells the
/// run's mission and the presents it rewards.
/// </summary>
public class Yodo1NewWorldEntrance : MonoBehaviour
{
    // The board on screen, if any.
    public static Yodo1NewWorldEntrance ActiveInstance { get; private set; }

    public FontRenderer title;
    public FontRenderer rewards;

    void OnEnable()
    {
        ActiveInstance = this;
    }

    // World select's play picks the run's mission before the scene loads again, so the new
    // scene's board shows it when it starts.
    void Start()
    {
        if (World.Instance.isActivityWorldType(WorldType.AllWorlds))
        {
            SetupTitle();
        }
    }

    void OnDisable()
    {
        if (ActiveInstance == this)
        {
            ActiveInstance = null;
        }
    }

    public void SetupTitle()
    {
        if (title != null)
        {
            title.SetActualText(Yodo1ActivityControl.Instance.getCurrentMissionInfoStartStr());
        }
        if (rewards != null)
        {
            rewards.SetActualText(Yodo1ActivityControl.Instance.getCurrentMissionInfoStartStrRewards());
        }
    }
}
