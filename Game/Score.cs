using UnityEngine;

/// <summary>
/// The score of the run on the HUD: the steps scored, or, in an activity time mission, the time left
/// in tenths of a second (it runs out at 0).
/// </summary>
public class Score : MonoBehaviour
{
    public static Score Instance { get; private set; }

    public int score
    {
        get
        {
            Yodo1ActivityControl activity = Yodo1ActivityControl.Instance;
            if (activity.isCurrentActionTypeTime())
            {
                // fixedFrameCount counts only the fixed steps of live play.
                return activity.getCurrentSecTarget() - Mathf.FloorToInt(activity.fixedFrameCount * Time.fixedDeltaTime * 10f);
            }
            return BiPed.Instance != null && BiPed.Instance.ground != null ? BiPed.Instance.ground.score : 0;
        }
    }

    void Awake()
    {
        Instance = this;
    }
}
