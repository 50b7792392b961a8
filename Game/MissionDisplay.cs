using UnityEngine;

/// <summary>
/// Shows a completed mission's reward: the coins won go to the player's coins and the reward text
/// comes up for showTime seconds.
/// </summary>
public class MissionDisplay : MonoBehaviour
{
    public FontRenderer rewardText;
    public float showTime = 3f;

    float hideAtTime;

    public void TriggerCompleted(int reward)
    {
        Inventory.Instance.Coins.Value += reward;
        rewardText.SetActualText("+" + reward);
        rewardText.gameObject.SetActive(true);
        hideAtTime = Game.unscaledTime + showTime;
        Debug.Log("Mission reward: +" + reward + " coins");
    }

    void Update()
    {
        if (rewardText.gameObject.activeSelf && Game.unscaledTime >= hideAtTime)
        {
            rewardText.gameObject.SetActive(false);
        }
    }
}
