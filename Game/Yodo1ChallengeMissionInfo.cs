/// <summary>
/// The mission of one activity run: reach the goal within a step budget or within a time budget.
/// The smaller the target, the more presents it rewards.
/// </summary>
public class Yodo1ChallengeMissionInfo
{
    // Numbered like the activity's mission slots (Yodo1ActivityControl.ActivityType): 0 and 1.
    public enum ActionType
    {
        Step = 0,
        Time = 1,
    }

    public ActionType action;
    // Seconds allowed.
    public int secTarget;
    // Steps allowed.
    public int stepsTarget;
    // Presents for completing it.
    public int rewards;
}
