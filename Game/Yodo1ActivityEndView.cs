/*
 * Drives the end-of-level panel for the activity mode: win or fail titles, the reward count, the
 * watch-ad buttons for double reward and revive, and the revive countdown. RefreshSpecialButtons
 * gates on the activity being active and the world type, then hands off to
 * RefreshEndViewWinOrFailTitle, which derives the reward count and decides which ad and gift
 * buttons appear. showReviveMenu arms the countdown, and updateReviveMenuCounter then runs it
 * down, called repeatedly. The flags isClickWatchAdForDouble and isFailed persist across refreshes
 * until reset() clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Yodo1ActivityEndView : MonoBehaviour
{
    public RectTransform bottomButtons;
    public RectTransform specialButtons;

    public MeshButton watchAdForReviveButton;
    public MeshButton watchAdForDoubleButton;
    /// <summary>
    /// Set once the double-reward ad is clicked; while true, isShowWatchAdForDouble ignores every
    /// call, so the button stays hidden until reset().
    /// </summary>
    bool isClickWatchAdForDouble = false;
    public MeshButton freeGiftButton;
    public NumericCounter reviveMenuCounter; // 复活倒计时文本
    public Image reviveMenuRadialCounter; // 复活倒计时转圈
    /// <summary>
    /// Seconds the revive countdown starts from; it is also the divisor for the radial fill, so 2.5
    /// s left gives a fill of 0.5.
    /// </summary>
    float totalReviveCountDownTime = 5f;
    /// <summary>
    /// Seconds left on the revive countdown; it only drops while the camera has mostly returned to
    /// the menu (see updateReviveMenuCounter).
    /// </summary>
    float reviveMenuTimer;
    public FontRenderer endViewTitleWin;
    public FontRenderer endViewTitleFail;

    public FontRenderer hightHeelledCount; // 战胜关卡数高光文本

    public GameObject replayKitObj; // 游戏录制按钮
    public FontRenderer reviveTitle; // 复活界面 倒计时中间的 “复活文本"
    public FontRenderer reviveContent; // 复活界面文本


    [SerializeField]
    public MeshButton acceptButton;
    public FontRenderer playCount;

    public bool isAnalytics=false;
    public bool isFailed = false;

    /// <summary>
    /// Re-enables the double button, hides the recording button and clears both per-round flags, so
    /// the double button can show again and the failure event can be logged again.
    /// </summary>
    public void reset(){
        if (this.watchAdForDoubleButton!=null) {
            this.watchAdForDoubleButton.interactable = true;
        }
        if (this.replayKitObj != null) {
            this.replayKitObj.gameObject.SetActive(false);
        }
        isClickWatchAdForDouble = false;
        isFailed = false;
    }

    // 刷新录制 按钮显示状态
    public void RefreshReplaykitButton(bool isShow)
    {
        if (this.replayKitObj != null) {
            this.replayKitObj.gameObject.SetActive(isShow);
        }
    }

    // 展示录制器
    public void ReplaykitShow()
    {
        // 录制器 隐藏按钮 
        this.RefreshReplaykitButton(false);
        Yodo1U3dRecordVideo.ShowRecordVideo ();
    }

    #region specialButtons
    // 胜利或者失败 界面的高光部分
    public void RefreshEndViewWinOrFailTitle(bool isWon)
    {
        endViewTitleWin.gameObject.SetActive(isWon);
        endViewTitleFail.gameObject.SetActive(!isWon);

        if(hightHeelledCount != null)
        {
            // Reward count for the current run, doubled below when the double-reward flag is set.
            // For example, 3 with the flag set is shown as "+6".
            int presentCount = Yodo1ActivityControl.Instance.getCurrentPresentCounts();

            // Taken before doubling; only a positive count lets the double button and the
            // highlighted count appear.
            bool isWinOrShowedAdForDouble = presentCount > 0;
            if (Yodo1AdManager.instance.isActivityDoublePresent) {
                presentCount *= 2;
            }
            // 需要游戏胜利或者 失败显示完毕复活界面才展示
            isShowWatchAdForDouble(isWinOrShowedAdForDouble && SteppyAds.IsIncentivisedAvailable());  // 刷新胜利界面 看广告 获取双倍奖励按钮显示状态

            // A count of zero or less is shown as "0" with its highlight parent hidden, and it is
            // the only case that asks for the free gift button.
            bool isFailedShowedAdForDouble = presentCount <= 0;
            isShowFreeGift(isFailedShowedAdForDouble && Inventory.CanOpenNextFreeGift);     // 刷新失败界面 是否免费领取礼包按钮显示状态

            string showCountString = presentCount.ToString();
            if (isWinOrShowedAdForDouble) {
                showCountString = "+" + presentCount.ToString();
            }
            hightHeelledCount.SetActualText(showCountString);
            hightHeelledCount.transform.parent.gameObject.SetActive(isWinOrShowedAdForDouble);  // 设置高光部分的显隐性  
        }

        if (this.acceptButton != null) {
            // Starting another activity run needs at least one remaining play; the label shows
            // that remaining number through the translated format string.
            acceptButton.interactable = Inventory.Instance.Yodo1ActivityPlayCounts.Value > 0;
            playCount.SetActualText(string.Format(Strings.ActivityPlayCount.Translation, Inventory.Instance.Yodo1ActivityPlayCounts.Value.ToString()));
        }

        // isFailed makes the failure analytics event fire once per reset, even though this refresh
        // can run many times on the same fail screen.
        if (!isWon && !isFailed)
        {
            isFailed = true;
            Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk, new Dictionary<string, string>
                {
                   { "GameCount", "Failed" }
                });
        }

        // The step-type daily mission is marked done only on a win while gameplay is still
        // running.
        if(isWon && Game.Instance.IsInGameplay && Yodo1ActivityControl.Instance.currentMissionInfo.action==Yodo1ChallengeMissionInfo.ActionType.Step)
        {
            Yodo1ActivityControl.Instance.RefreshMissionDisplay(true); // 游戏胜利 每天任务完成
        }
    }

    // 刷新奖励显示状态
    public void RefreshSpecialButtons(bool isShow, float scaleInAmount)
    {
        // Both guards return without touching specialButtons, so the panel keeps whatever
        // visibility it had before.
        if (!Game.Instance.yodo1Control.isActiveActivity)
        {
            return;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds))
        {
            return;
        }

        if (specialButtons != null)
        {
            specialButtons.gameObject.SetActive(isShow);
            if (isShow)
            {
                //关卡结束配置按钮纵向伸缩
                specialButtons.localScale = new Vector3(1, scaleInAmount, 1);
                // Scale y is the scale-in amount, so the panel stretches vertically as that value
                // rises toward 1.
                RefreshEndViewWinOrFailTitle(Yodo1ActivityControl.Instance.isWon);
            }
        }
    }
    #endregion
    #region EndViewTitle
    public void RefreshEndViewTitle(bool isWin)
    {
        if (endViewTitleWin != null)
        {
            endViewTitleWin.gameObject.SetActive(isWin);
        }

        if (endViewTitleFail != null)
        {
            endViewTitleFail.gameObject.SetActive(!isWin);
        }
    }
    #endregion
    #region FreeGift
    public void isShowFreeGift(bool isShow)
    {
        if (freeGiftButton != null)
        {
            // The argument is overwritten, so the free gift button is always hidden whatever the
            // caller passes.
            isShow = false; // 活动过期后 失败界面 免费领取礼包 按钮背景会变成白色(即背景图消失)
            freeGiftButton.gameObject.SetActive(isShow);
        }
    }
    #endregion
    #region RevivebyAds

    public void isShowWatchAdForRevive(bool isShow)
    {
        if (watchAdForReviveButton != null)
        {
            watchAdForReviveButton.gameObject.SetActive(isShow);
        }
    }
    #endregion
    #region DoubleByAds

    public void isShowWatchAdForDouble(bool isShow)
    {
        // After a click on the double-reward ad, skipping here also leaves the icon and colors
        // unchanged.
        if (isClickWatchAdForDouble) { return; }
        if (watchAdForDoubleButton != null)
        {
            watchAdForDoubleButton.gameObject.SetActive(isShow);
            GlobalReferences globalReference = GlobalReferences.Instance;

            if (Yodo1SDK.Instance.isSteppyVIP)
            {
                watchAdForDoubleButton.icon = globalReference.Yodo1UIButtonIconAdForPresent;
                watchAdForDoubleButton.mainColor = globalReference.Yodo1SubscriptionButtonMainColor;
                watchAdForDoubleButton.borderColor = globalReference.Yodo1SubscriptionButtonBorderColor;
            }
            else
            {
                watchAdForDoubleButton.icon = globalReference.Yodo1UIButtonIconAdForRevive;
                watchAdForDoubleButton.mainColor = globalReference.Yodo1ActivityButtonMainColor;
                watchAdForDoubleButton.borderColor = Color.white;
            }

            // 展示看广告得双倍呢则统计一次
            if (isShow && !Yodo1ActivityControl.Instance.isShowedAdForDoubles) {
                // The flag lives on the shared activity control, so the "Show" event is logged
                // once until something there clears it.
                Yodo1ActivityControl.Instance.isShowedAdForDoubles = true;
                Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk, new Dictionary<string, string>
                    {
                        { "AdForDouble", "Show" }
                    });
            }
        }
    }
    #endregion

    // 观看广告 免费领取礼物
    public void openFreeGift()
    {
        isShowFreeGift(false);
        Game.Instance.mainButtons.OpenFreeGift();
    }

    // 奖牌兑换 看广告复活
    public void watchAdForRevive()
    {
        // Hides the countdown panel first so the timer logic stops; updateReviveMenuCounter
        // returns early while the counter is inactive.
        reviveMenuCounter.transform.parent.gameObject.SetActive(false);
        Yodo1ActivityControl.Instance.watchAd();
        Yodo1ActivityControl.Instance.RefreshMissionDisplay(true);
    }

    // 胜利界面的看广告 获取双倍奖牌
    public void watchAdForDouble()
    {
         

        if (watchAdForDoubleButton != null)
        {
            watchAdForDoubleButton.gameObject.SetActive(false);
        }

        isClickWatchAdForDouble = true;
        // Cleared before the video is requested, so any refresh before that flag is set again
        // shows the undoubled count.
        Yodo1AdManager.instance.isActivityDoublePresent = false;

        Yodo1AdManager.instance.showVideo("ADPOSITION_ACTIVITY_DOUBLE");
    }
    // 选择 主菜单 按钮
    public void ModeSelectButtonPressed()
    {
        Game.Instance.mainButtons.ModeSelectButtonPressed();
    }

    // 复活倒计时 界面
    public void showReviveMenu(bool isMissionFail)
    {
        if (reviveMenuCounter != null )
        {
            reviveMenuCounter.transform.parent.gameObject.SetActive(true);
            // Starts at totalReviveCountDownTime, so the first update frame does not play the
            // tick sound.
            reviveMenuCounter.customDesiredValue = totalReviveCountDownTime; // 失败的起始倒计时设置为5s
            // The timer and the displayed value both start at the same whole number, so the first
            // update finds no difference and plays no tick.
            reviveMenuTimer = totalReviveCountDownTime;
            reviveMenuCounter.Reset();

            // Text is only rewritten when both labels and a current mission exist; otherwise the
            // previous texts and button look stay.
            if (reviveTitle != null && reviveContent != null && Yodo1ActivityControl.Instance.currentMissionInfo!=null)
            {
                // 每日任务 和 限时任务复活界面刷新
                if (!isMissionFail)
                {
                    reviveTitle.translationKey = Strings.ActivityReviveTitle_Dead;
                    reviveContent.translationKey = Strings.ReviveTitle; 
                }
                else if (Yodo1ActivityControl.Instance.currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Step) // 每日任务
                {
                    reviveTitle.translationKey= Strings.ActivityReviveTitle_Step;
                    reviveContent.SetActualText(string.Format(Strings.ActivityReviveContent_Step.Translation, Yodo1ActivityControl.Instance.getMoreForRevive().ToString()));
                }
                else// 限时活动
                {
                    reviveTitle.translationKey= Strings.ActivityReviveTitle_Time;
                    reviveContent.SetActualText(string.Format(Strings.ActivityReviveContent_Time.Translation, Yodo1ActivityControl.Instance.getMoreForRevive().ToString()));
                }

                // VIP 用户 看广告 复活按钮 替换成 VIP 皇冠
                if(watchAdForReviveButton!=null)
                {
                    GlobalReferences globalReference = GlobalReferences.Instance;

                    if (Yodo1SDK.Instance.isSteppyVIP)
                    {
                        watchAdForReviveButton.icon = globalReference.Yodo1UIButtonIconVIP;
                        watchAdForReviveButton.mainColor = globalReference.Yodo1SubscriptionButtonMainColor;
                        watchAdForReviveButton.borderColor = globalReference.Yodo1SubscriptionButtonBorderColor;
                    }
                    else
                    {
                        watchAdForReviveButton.icon = globalReference.Yodo1UIButtonIconAdForRevive;
                        watchAdForReviveButton.mainColor =  globalReference.Yodo1ActivityButtonMainColor;
                        watchAdForReviveButton.borderColor = Color.white;
                    }
                }
            }
        }
    }

    // 复活倒计时 导致的 逻辑 
    public void updateReviveMenuCounter()
    {
        if (!Game.Instance.yodo1Control.isActiveActivity)
        {
            return;
        }
        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds))
        {
            return;
        }

        if (!reviveMenuCounter.gameObject.activeInHierarchy)
            return;

        // t measures how far the camera's x has moved from the menu canvas x toward the pre-game
        // camera x; the countdown only runs once this passes 0.9.
        float t = Utils.InverseLerpUnclamped(MainButtons.Instance.mainMenuCanvas.position.x, Game.Instance.preGameCameraPosition.x, MainCamera.InstancePos.x); // 求角色挂掉后 相机回退后的位置

        // While the player is alive and more than half a second has passed since reset, the
        // countdown is frozen by forcing t to 0.
        if (!Game.Instance.HasPlayerDied && Game.Instance.unscaledTimeSinceReset > 0.5f)
        {
            t = 0f;
        }

        // A timer that has gone negative is clamped to 0, so the checks below treat it as
        // finished.
        if (reviveMenuTimer > 0f)
        {
            if (t > 0.9f)
            {
                reviveMenuTimer -= Game.unscaledDeltaTime;
            }
        }
        else
        {
            reviveMenuTimer = 0;
        }

        // 取的整数位
        if (reviveMenuCounter != null && reviveMenuTimer > 0f)
        {
            // Rounded up so the label shows whole seconds. For example, 4.3 s shows 5, and 3.98 s
            // shows 4.
            int desiredCount = Mathf.Max(1, reviveMenuTimer.CeilToInt()); // 对复活倒计时进行向上取整 然后与1进行比较

            int shownCount = reviveMenuCounter.customDesiredValue.RoundToInt();
            if (desiredCount != shownCount)
            {
                reviveMenuCounter.customDesiredValue = desiredCount;

                // The tick sound plays only when the shown number drops, not when it is first set
                // or goes up.
                if (desiredCount < shownCount)
                {
                    Utils.PlayUI(GlobalReferences.Instance.reviveCountDownSound, 0.3f);
                }
            }
        }

        // 复活倒计时 转圈
        if (reviveMenuRadialCounter != null && reviveMenuTimer > 0f)
        {
            // Fill shrinks from 1 to 0 as the timer runs down from its start value.
            reviveMenuRadialCounter.fillAmount = Mathf.Clamp01(reviveMenuTimer / totalReviveCountDownTime);
        }

        // 复活倒计时 更新倒计时 并把复活界面隐藏了
        if (reviveMenuTimer <= 0f)
        {
            // Hiding the panel parent ends the countdown; later calls return early because the
            // counter is no longer active in the hierarchy.
            reviveMenuCounter.transform.parent.gameObject.SetActive(false);
        }
    }

    // 复活倒计时 跳过
    public void SkipReviveMenuPressed()
    {
        if (Game.Instance.currentCameraLerpBetweenInGameAndMenu > 0.9f)
        {
            // Skipping only works once the camera is mostly back at the menu, and it sets the
            // timer to 0 so the next update hides the panel.
            reviveMenuTimer = 0;
        }
    }

    // 兑换奖品 按钮
    public void WinAPrizeButtonPressed()
    {
        MainButtons.Instance.WinAPrizeButtonPressed();
    }

    public void IsInCharacterSelect()
    {
        Yodo1ActivityControl.Instance.RefreshMissionDisplay(false);

        Game.Instance.IsInCharacterSelect = true;
    }

    public void IsInWorldSelect()
    {
        Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk, new Dictionary<string, string>
        {
            { "Entrance", "GiftButton" }
        });

        // Records that the entrance event has been sent from this view.
        isAnalytics = true;

        //动画隐藏
        if (Game.Instance.countdownAnimation != null)
        {
            Game.Instance.countdownAnimation.gameObject.SetActive(false);
        }

        Game.Instance.IsInWorldSelect = true;
    }


    public void AcceptButton()
    {
        Game.Instance.worldSelectMenu.AcceptWorld();
    }
}
