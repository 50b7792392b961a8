// Build placeholder, not game code: stands in for 001_LiveOps/src/Yodo1ActivityControl.cs until that
// file joins the build (activity, J-issue of Yodo1ActivityControl), so that Foot.cs compiles. Only
// the member Foot.cs writes. Delete this file (and its Compile line) when the real file is added.
public class Yodo1ActivityControl
{
    static Yodo1ActivityControl instance;

    public static Yodo1ActivityControl Instance
    {
        get { return instance ?? (instance = new Yodo1ActivityControl()); }
    }

    public bool isCount = false;

    // World select's calls (issue 11): the activity's timers and costumes button, a new run.
    public void RefreshActivityCooldownTime()
    {
    }

    public void RefreshCostumesButton()
    {
    }

    public void restart()
    {
    }
}
