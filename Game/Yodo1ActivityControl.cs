/*
 * Runs a limited-time activity mode and its UI from one lazily created instance. Initialize builds
 * one mission descriptor per ActivityType. Each restart resets the per-run counters, uses up one
 * daily play and picks a random mission with step or time targets and a reward drawn from
 * Yodo1Control's config arrays. During a run, step and revive counters feed the remaining-budget,
 * failure and present-count queries. The Refresh methods instantiate their Resources prefabs on
 * first call, cache them, and on each call show or hide them depending on whether the activity is
 * active and whether the current world is an activity world. RefreshActivityEndView must have run
 * before restart, because restart uses yodo1ActivityEndView without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Plain class rather than a MonoBehaviour, so it receives no Unity callbacks; all per-run activity
/// state lives in its public fields and is changed only through the calls below.
/// </summary>
public class Yodo1ActivityControl {

    /**
    **  类实例化
    **/
    private static Yodo1ActivityControl instance = null;

    /// <summary>
    /// Initialize casts each value of this enum by index to Yodo1ChallengeMissionInfo.ActionType,
    /// and Christmas, the last value, sets the size of the mission table, so adding or reordering
    /// values changes both.
    /// </summary>
    public enum ActivityType
    {
        CattyWalk,
        Christmas, //节日活动 圣诞
    }
    /// <summary>
    /// Initialize sets this back to Christmas whatever was assigned before.
    /// </summary>
    public ActivityType yodo1ActivityType = ActivityType.Christmas;

    /// <summary>
    /// Creates the instance on first access; later calls return the same object.
    /// </summary>
    public static Yodo1ActivityControl Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new Yodo1ActivityControl();
            }
            return instance;
        }
    }

    /// <summary>
    /// One descriptor per enum index, selected by currentMissionIndex; it is null until Initialize
    /// runs, and setCurrentMissionInfo does nothing while it is null or empty.
    /// </summary>
    private Yodo1ChallengeMissionInfo[] CurrentMissionInfos;
    public Yodo1ChallengeMissionInfo currentMissionInfo;

    /// <summary>
    /// Descriptor i gets ActionType i, so the two enums must line up position by position. The
    /// daily play allowance is refilled only when Yodo1Control.isNewDay reports a new day for the
    /// three given keys.
    /// </summary>
    public void Initialize()
    {
        Game game = Game.Instance;
        Yodo1Control yodo1Control = game.yodo1Control;

        // Length is the last enum value plus one: Christmas is 1, so two slots, indices 0 and 1.
        CurrentMissionInfos =  new Yodo1ChallengeMissionInfo[ (int)(ActivityType.Christmas) + 1 ];

        for(int i = 0; i <= (int)(ActivityType.Christmas); i++)
        {
            Yodo1ChallengeMissionInfo info = new Yodo1ChallengeMissionInfo();
            info.action = (Yodo1ChallengeMissionInfo.ActionType)i;

            CurrentMissionInfos[i] = info;
        }

        yodo1ActivityType = ActivityType.Christmas;
        if( Yodo1Control.isNewDay( "ActivityYesr", "ActivityMonth", "ActivityDay" ) ){
            // The refill sets the count to activityPlayCount rather than adding to it, so unused
            // plays from earlier days do not carry over.
            Inventory.Instance.Yodo1ActivityPlayCounts.Value = Game.Instance.yodo1Control.activityPlayCount;
        }
    }

    /// <summary>
    /// The UI references below stay null until the matching Refresh method creates or finds their
    /// objects; after that, every call reuses them.
    /// </summary>
    private GameObject yodo1MissionDisplayObj;

    private FontRenderer yodo1ActivityCooldownFR;
    private FontRenderer yodo1ActivityPlayCountFR;
    private MeshButton yodo1ActivityPlayCountButton;
    private FontRenderer yodo1ActivityAdForPlayCountFR;

    private MeshButton yodo1ActivityCostumesButton;

    /// <summary>
    /// Does nothing unless the activity is active and the world-select menu is showing. On first
    /// call it finds the menu's existing Costumes button. After the activity ends, the button goes
    /// back to the default colour and the character icon; while it runs, the icon alternates on
    /// each call.
    /// </summary>
    public void RefreshCostumesButton()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if (!Game.Instance.IsInWorldSelect){
            return;
        }

        if(yodo1ActivityCostumesButton == null){
            Transform buttonContainer = Game.Instance.worldSelectMenu.buttonsContainer;
            yodo1ActivityCostumesButton = buttonContainer.Find("Costumes").GetComponent<MeshButton>();
            yodo1ActivityCostumesButton.mainColor = GlobalReferences.Instance.Yodo1ActivityCostumeColor;
        }

        // Post-activity state wins over the animation: the method returns here before the cycling
        // code.
        if(Game.Instance.yodo1Control.isAfterActivity()){
            yodo1ActivityCostumesButton.mainColor = GlobalReferences.Instance.defaultButtonColour;
            yodo1ActivityCostumesButton.icon = GlobalReferences.Instance.Yodo1ActivityCharacterSelect;
            return;
        }

        if(yodo1ActivityCostumesButton!=null){
            yodo1ActivityCostumesButton.mainColor = GlobalReferences.Instance.Yodo1ActivityButtonMainColor;

            // The icon changes only when this method is called, so it animates only if called
            // repeatedly. Example: time 2.0 gives 2.0 % 1.5 = 0.5, below 0.75, so the character
            // icon shows; time 2.4 gives 0.9, so the present icon shows. Each icon holds for half
            // of a 1.5-second cycle.
            float time = Game.unscaledTime;
            float cycleSeconds = 1.5f;
            float timeOffset  = time % cycleSeconds;
            if( timeOffset >= 0.75f){
                yodo1ActivityCostumesButton.icon = GlobalReferences.Instance.Yodo1ActivityPresentSingle;
            }else{
                yodo1ActivityCostumesButton.icon = GlobalReferences.Instance.Yodo1ActivityCharacterSelect;
            }
        }

    }

    private GameObject pausePresentConterObj;
    private GameObject coinCounterObj;

    /// <summary>
    /// The first call creates the present counter as a hidden sibling of the coin counter, under
    /// the same parent. In an activity world the present counter replaces the coin counter; in any
    /// other world the coin counter comes back.
    /// </summary>
    public void RefreshPausePresentCounter()
    {
        if(pausePresentConterObj == null){
            coinCounterObj = Game.Instance.rootTransform.Find("GameScene/ScorePosition/CoinCounter/CoinPos/CoinCounter").gameObject;
            pausePresentConterObj = Object.Instantiate(Resources.Load("Valdedor/PausePresentCounter"), coinCounterObj.transform.parent, false) as GameObject;
            pausePresentConterObj.SetActive(false);
        }

        if( World.Instance.isActivityWorldType(WorldType.AllWorlds) ){
            coinCounterObj.SetActive(false);
            pausePresentConterObj.SetActive(true);
        }else{
            coinCounterObj.SetActive(true);
            pausePresentConterObj.SetActive(false);
        }
    }

    private GameObject characterPresentConterObj;

    /// <summary>
    /// The counter is created under the turntable's top canvas offset on the first call, even when
    /// the activity is inactive. It is visible only while the activity is active and not yet over.
    /// </summary>
    public void RefreshCharacterPresentCounter()
    {
        if(characterPresentConterObj == null){
            Transform topCanvasOffset = CharacterTurnTable.Instance.topCanvasOffset;
            characterPresentConterObj = Object.Instantiate(Resources.Load("Valdedor/CharacterPresentCounter"), topCanvasOffset, false) as GameObject;
        }

        if(characterPresentConterObj != null){
            if( Game.Instance.yodo1Control.isActiveActivity && !Game.Instance.yodo1Control.isAfterActivity() ){
                characterPresentConterObj.SetActive(true);
            }else{
                characterPresentConterObj.SetActive(false);
            }
        }
    }

    private GameObject yodo1ActivityEntraceButtonObj;
    /// <summary>
    /// Returns without creating anything when the activity is inactive. Otherwise the button is
    /// created under BlockerCanvas/SafeArea on first call. It is shown only when isShow is true,
    /// the tutorial is passed, the player hasn't died, the current world is not an activity world
    /// and the activity hasn't ended.
    /// </summary>
    public void RefreshActivityEntranButton(bool isShow)
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        Game game = Game.Instance;

        if(yodo1ActivityEntraceButtonObj == null){
            Transform safeArea = game.rootTransform.Find("BlockerCanvas/SafeArea");
            yodo1ActivityEntraceButtonObj = (Object.Instantiate(Resources.Load("Valdedor/Yodo1ActivityEntranceButton"), safeArea) as GameObject);
        }

        if(yodo1ActivityEntraceButtonObj != null){
            if( !game.yodo1Control.isActiveActivity ||
                World.Instance.isActivityWorldType(WorldType.AllWorlds) ||
                !game.hasPassedTutorial ||
                game.HasPlayerDied ||
                !isShow ||
                game.yodo1Control.isAfterActivity()
                ){
                yodo1ActivityEntraceButtonObj.SetActive(false);
            }else{
                yodo1ActivityEntraceButtonObj.SetActive(true);
            }
        }
    }

    private GameObject yodo1ActivityEndViewObj;
    public Yodo1ActivityEndView yodo1ActivityEndView;

    private GameObject SafeAreaSizerObj;

    /// <summary>
    /// The first call finds the main menu's SafeAreaSizer and instantiates the end view as its
    /// sibling, hidden. It also caches the Yodo1ActivityEndView component that restart,
    /// showReviveMenu and isActivedReviveMenu use. In an activity world while the activity is
    /// active, the end view replaces the menu content; otherwise the menu content is shown and the
    /// end view hidden.
    /// </summary>
    public void RefreshActivityEndView()
    {
        if(SafeAreaSizerObj == null){
            SafeAreaSizerObj = Game.Instance.rootTransform.Find("GameScene/MainMenu/Canvas/SafeAreaSizer").gameObject;

            if(SafeAreaSizerObj != null){
                yodo1ActivityEndViewObj = (Object.Instantiate(Resources.Load("Valdedor/Yodo1ActivityEndView"), SafeAreaSizerObj.transform.parent) as GameObject);
                yodo1ActivityEndView = yodo1ActivityEndViewObj.GetComponent<Yodo1ActivityEndView>();
                yodo1ActivityEndViewObj.SetActive(false);
            }
        }

        if(SafeAreaSizerObj != null){
            if( Game.Instance.yodo1Control.isActiveActivity &&
                World.Instance.isActivityWorldType(WorldType.AllWorlds)
                )
            {
                SafeAreaSizerObj.SetActive(false);

                if(yodo1ActivityEndViewObj!=null){
                    yodo1ActivityEndViewObj.SetActive(true);
                }
            }else{
                SafeAreaSizerObj.SetActive(true);
                yodo1ActivityEndViewObj.SetActive(false);
            }
        }
    }

    public void showLoyaltyView(string position)
    {

    }

    private TranslationReference yodo1ActivityCooldownText;

    /// <summary>
    /// Does nothing when the activity is inactive. Builds the cooldown label and the play-count
    /// panel on first call, falling back to fixed Find paths when the menu's container references
    /// are null. Both are hidden unless the activity world is the selected world. When it is, the
    /// label shows the remaining cooldown, and the panel shows either the remaining plays or an ad
    /// offer.
    /// </summary>
    public void RefreshActivityCooldownTime()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if(yodo1ActivityCooldownFR==null){

            Transform parentObj = Game.Instance.worldSelectMenu.infoContainer; //Main Menu WorldSelectCanvas
            if(parentObj == null){
                parentObj = Game.Instance.rootTransform.Find("WorldSelectMenu/WorldSelectCanvas/CanvasSafeArea/BottomOffset/WorldInfo");
            }

            GameObject cooldownObj = (Object.Instantiate(Resources.Load("Valdedor/Yodo1ActivityCooldown"), parentObj, false) as GameObject);
            yodo1ActivityCooldownFR = cooldownObj.transform.Find("Text").GetComponent<FontRenderer>();
            // The label's translation key is kept so its translation can act as the format
            // template, with the remaining time inserted on every refresh.
            yodo1ActivityCooldownText = yodo1ActivityCooldownFR.translationKey;

            
        }

        if(yodo1ActivityPlayCountFR == null){
            Transform bottomInfo = Game.Instance.worldSelectMenu.bottomInfo; //Main Menu WorldSelectCanvas
            if(bottomInfo == null){
                bottomInfo = Game.Instance.rootTransform.Find("WorldSelectMenu/WorldSelectCanvas/CanvasSafeArea/BottomOffset/WorldInfo/WorldInfoContainer/BottomInfo");
            }

            GameObject playCountObj = (Object.Instantiate(Resources.Load("Valdedor/Yodo1ActivityPlayCount"), bottomInfo, false) as GameObject);
            // Index 0 makes the panel the first child of bottomInfo, so any layout on that
            // container places it ahead of the existing info.
            playCountObj.transform.SetSiblingIndex (0);
            yodo1ActivityPlayCountFR = playCountObj.transform.Find("ActivityPlayCount").GetComponent<FontRenderer>();
            yodo1ActivityPlayCountButton = playCountObj.transform.Find("AdForPlayCount/Button").GetComponent<MeshButton>();
            // The listener is added only once, when the panel is created, so repeated refreshes do
            // not stack duplicate handlers.
            yodo1ActivityPlayCountButton.onClick.AddListener( 
                () => Yodo1AdManager.instance.showVideo( "ADPOSITION_ACTIVITY_PLAYCOUNT" )
            );
            // The ad text is the button's first font renderer; its parent is hidden or shown as
            // one unit with the ad offer.
            yodo1ActivityAdForPlayCountFR = yodo1ActivityPlayCountButton.fontRenderers[0];
        }

        // Counters appear only when the activity world is selected. For any other world, both are
        // hidden and nothing else is updated.
        if( Game.Instance.worldSelectMenu.currentSelectedWorld != (int)WorldType.Yodo1Activity){
            if ( yodo1ActivityCooldownFR!= null)
            {
                yodo1ActivityCooldownFR.gameObject.SetActive(false);
            } 

            if(yodo1ActivityPlayCountFR!= null)
            {
                // The count label's parent is the instantiated panel root, so this hides both the
                // count and the ad button.
                yodo1ActivityPlayCountFR.transform.parent.gameObject.SetActive(false);
            } 

            return;
        }

        if ( yodo1ActivityCooldownFR!= null)
        {
            yodo1ActivityCooldownFR.gameObject.SetActive( true );

            // FormattedTimeString turns the cooldown TimeSpan into either a day count or a clock
            // string, which fills the translated template.
            yodo1ActivityCooldownFR.SetActualText(string.Format(yodo1ActivityCooldownText.Translation, FormattedTimeString( Game.Instance.yodo1Control.GetActivityCooldownTime() ) ));

        } 

        if(yodo1ActivityPlayCountFR!= null && yodo1ActivityAdForPlayCountFR!= null)
        {
            yodo1ActivityPlayCountFR.transform.parent.gameObject.SetActive(true);

            // With zero or fewer plays left, the count label is hidden and the ad offer appears.
            // Its text shows activityPlayCount, the amount a daily refill grants, not the current
            // count. The button is interactable only while an incentivised ad is available, and
            // VIP users get the subscription icon and colours.
            if(Inventory.Instance.Yodo1ActivityPlayCounts.Value<=0){
                yodo1ActivityAdForPlayCountFR.transform.parent.gameObject.SetActive(true);

                string countText = string.Format( Strings.ActivityAdForPlayCount.Translation, Game.Instance.yodo1Control.activityPlayCount );
                yodo1ActivityAdForPlayCountFR.SetActualText( countText ); 

                yodo1ActivityPlayCountFR.gameObject.SetActive(false);

                GlobalReferences global = GlobalReferences.Instance;

                if(SteppyAds.IsIncentivisedAvailable()){
                    yodo1ActivityPlayCountButton.interactable = true;

                    if(Yodo1SDK.Instance.isSteppyVIP)
                    {
                        yodo1ActivityPlayCountButton.icon = global.Yodo1UIButtonIconVIP;
                        yodo1ActivityPlayCountButton.mainColor = global.Yodo1SubscriptionButtonMainColor;
                        yodo1ActivityPlayCountButton.borderColor = global.Yodo1SubscriptionButtonBorderColor;
                    }
                    else
                    {
                        yodo1ActivityPlayCountButton.icon = global.Yodo1UIButtonIconAdForRevive;
                        yodo1ActivityPlayCountButton.mainColor = global.Yodo1ActivityButtonMainColor;
                        yodo1ActivityPlayCountButton.borderColor = Color.white;
                    }
                }else{
                    yodo1ActivityPlayCountButton.interactable = false;
                }

            }else{
                // With plays left, the ad offer is hidden and the label shows the remaining count
                // from the inventory.
                yodo1ActivityAdForPlayCountFR.transform.parent.gameObject.SetActive(false);

                yodo1ActivityPlayCountFR.gameObject.SetActive(true);

                string countText = string.Format( Strings.ActivityPlayCount.Translation, Inventory.Instance.Yodo1ActivityPlayCounts.Value );
                yodo1ActivityPlayCountFR.SetActualText( countText );
            }
        } 
    }



    /// <summary>
    /// Works only in an activity world while the activity is active. On first call the display is
    /// created hidden under GameScene/MissionPosition, and after that its visibility just follows
    /// isShow.
    /// </summary>
    public void RefreshMissionDisplay(bool isShow)
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return;
        }

        if(yodo1MissionDisplayObj==null){
            Transform parentObj = Game.Instance.rootTransform.Find("GameScene/MissionPosition");
            yodo1MissionDisplayObj = Object.Instantiate(Resources.Load("Valdedor/Yodo1MissionDisplay"), parentObj, false) as GameObject;
            yodo1MissionDisplayObj.SetActive(false);
        }

        if(yodo1MissionDisplayObj!=null){
            yodo1MissionDisplayObj.SetActive( isShow );
        }
    }
    


    /// <summary>
    /// Random.Range with ints excludes the upper bound, hence the +1: the result is 0 or 1. A pick
    /// equal to the previous one is rerolled recursively, so successive missions alternate. For
    /// example, prev -1 accepts any first pick, say 1, and every later call then repeats until it
    /// draws 0.
    /// </summary>
    public void randomMission()
    {
        currentMissionIndex = Random.Range(0, (int)(ActivityType.Christmas) + 1); //随机出0 和 1
        Debug.Log( "Yodo1ChallengeMissionControl randomMission currentMissionIndex : " + currentMissionIndex );
        
        if(prevMissionIndex == currentMissionIndex){
            randomMission();
            return;
        }

        prevMissionIndex = currentMissionIndex;

        setCurrentMissionInfo();
    }

    /// <summary>
    /// restart sets this to 0, but randomMission overwrites it straight away, so that reset does
    /// not influence the pick.
    /// </summary>
    public int currentMissionIndex = 0;
    /// <summary>
    /// Starting at -1, which never matches a pick, lets the first roll be accepted at once.
    /// </summary>
    public int prevMissionIndex = -1;

    /// <summary>
    /// Both targets are rolled for every mission from the inclusive ranges [0]..[1] of the config
    /// arrays; index [3] minus the target gives the reward, so a smaller target pays more. Example:
    /// activityBaseStep {100, 150, x, 200} with a roll of 120 gives stepsTarget 120 and rewards 80.
    /// The same descriptor object from the table is changed again on every run.
    /// </summary>
    private void setCurrentMissionInfo()
    {
        if( CurrentMissionInfos != null && CurrentMissionInfos.Length>0 )
        {
            Yodo1Control yodo1Control = Game.Instance.yodo1Control;

            currentMissionInfo = CurrentMissionInfos[currentMissionIndex];

            currentMissionInfo.secTarget = Random.Range( yodo1Control.activityBaseSec[0], yodo1Control.activityBaseSec[1]+1);

            currentMissionInfo.stepsTarget = Random.Range( yodo1Control.activityBaseStep[0], yodo1Control.activityBaseStep[1]+1);

            if(currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Step)
                currentMissionInfo.rewards = yodo1Control.activityBaseStep[3] - currentMissionInfo.stepsTarget;
            else
                currentMissionInfo.rewards = yodo1Control.activityBaseSec[3] - currentMissionInfo.secTarget;
        }
    }

    /// <summary>
    /// Fills the translated start text with the step or second target of the current mission; an
    /// action type other than Step or Time, or no mission yet, yields an empty string.
    /// </summary>
    public string getCurrentMissionInfoStartStr()
    {
        if(currentMissionInfo != null){

            string str = string.Empty;

            switch (currentMissionInfo.action)
            {
                case Yodo1ChallengeMissionInfo.ActionType.Step:
                    str = string.Format( Strings.ActivityStartStr_Step.Translation, currentMissionInfo.stepsTarget );
                    break;
                case Yodo1ChallengeMissionInfo.ActionType.Time:
                    str = string.Format( Strings.ActivityStartStr_Time.Translation, currentMissionInfo.secTarget );
                    break;
            }
            return str;
        }

        return string.Empty;
    }

    /// <summary>
    /// Reward text for the start screen; empty until a mission has been chosen.
    /// </summary>
    public string getCurrentMissionInfoStartStrRewards()
    {
        if(currentMissionInfo != null){
            return string.Format( Strings.ActivityStartStr_Reward.Translation, currentMissionInfo.rewards );
        }

        return string.Empty;
    }

    /// <summary>
    /// Step missions show the remaining step budget from getCurrentStepCount; Time missions produce
    /// no progress text.
    /// </summary>
    public string getCurrentMissionInfoprocessStr()
    {
        if(currentMissionInfo != null){

            string str = string.Empty;

            switch (currentMissionInfo.action)
            {
                case Yodo1ChallengeMissionInfo.ActionType.Step:
                    str = string.Format( Strings.ActivityProcessStr_Step.Translation, getCurrentStepCount().ToString() );
                    break;
                case Yodo1ChallengeMissionInfo.ActionType.Time:
                    str = string.Empty;
                    break;
            }
            return str;
        }

        return string.Empty;
    }

    /**
    **  计步器系统
    **/
    public int stepsCount = 0;

    /// <summary>
    /// reviveAddSteps and reviveAddSec are set by getMoreForRevive; they and reviveSteps and
    /// reviveSec are all added into the budgets, and restart zeroes all four.
    /// </summary>
    public int reviveAddSteps = 0;
    public int reviveAddSec = 0;
    public int reviveSteps = 0;
    public int reviveSec = 0;

    public int presentCount = 0;

    /**
    **  活动状态
    **/
    public bool hasActivated    = false;
    public bool playerDied        = false;
    public bool hasRevived        = false;
    public bool isWon            = false;
    public bool isMissionFailDead = false;
    public bool isGameOver        = false;
    public bool isCount = false;
    public bool isWatching = false;
    public bool isShowedAdForDoubles = false;

    /// <summary>
    /// Counted by fixedFrameCountUpdate; restart leaves it unchanged.
    /// </summary>
    public int fixedFrameCount = 0;

    /// <summary>
    /// Only in an activity world while the activity is active. Clears the run counters and most
    /// flags (isMissionFailDead, isWatching and isCount are not among them), uses up one play,
    /// picks a new mission and resets the end view and mission display.
    /// </summary>
    public void restart()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return;
        }

        stepsCount = 0;
        presentCount = 0;
        reviveAddSteps = 0;
        reviveAddSec = 0;
        reviveSteps = 0;
        reviveSec = 0;
        currentMissionIndex = 0;
        hasActivated    = false;
        playerDied        = false;
        hasRevived        = false;
        isWon            = false;
        isGameOver        = false;
        isShowedAdForDoubles = false;

        // The decrement has no lower bound; the UI treats zero or below as out of plays.
        Inventory.Instance.Yodo1ActivityPlayCounts.Value--;

        Yodo1AdManager.instance.isActivityDoublePresent = false;

        randomMission();

        if(Yodo1NewWorldEntrance.ActiveInstance!=null){
           Yodo1NewWorldEntrance.ActiveInstance.SetupTitle();
        }

        RefreshMissionDisplay(false);
        yodo1ActivityEndView.reset();
        
        // Checked after the decrement, so the event fires when this run used the last play and an
        // ad could offer more.
        if(Inventory.Instance.Yodo1ActivityPlayCounts.Value<=0 && SteppyAds.IsIncentivisedAvailable()){
            Yodo1CurrentAnalytics.customEvent( 
                Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                new Dictionary<string, string>(){ { "AdForPlayCount", "Show"  } } 
            );
        }

        Yodo1CurrentAnalytics.customEvent( 
        Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
        new Dictionary<string, string>(){ { "GameCount", "Click"  } } 
        );
    }

    /// <summary>
    /// True in an activity world on a Time mission; unlike isCurrentActionTypeTime, it does not
    /// check whether the activity is active.
    /// </summary>
    public bool isShowDownTimer()
    {
        if( World.Instance.isActivityWorldType(WorldType.AllWorlds) )
        {
            if( currentMissionInfo!=null &&
                currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Time )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outside the activity, or outside an activity world, play may always start; inside, only
    /// after hasActivated is set.
    /// </summary>
    public bool isStartGame()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return true;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return true;
        }

        if(hasActivated)
        {
            return true;
        }

        return false;
    }

    public bool isCurrentActionTypeTime()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return false;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return false;
        }

        if( currentMissionInfo!=null && currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Time )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Remaining step budget, which can go negative. Example: target 120, reviveAddSteps 30,
    /// reviveSteps 0 and stepsCount 140 give 10.
    /// </summary>
    public int getCurrentStepCount()
    {
        if( currentMissionInfo!=null )
        {
            return currentMissionInfo.stepsTarget + reviveAddSteps + reviveSteps - stepsCount;
        }
        return 0;
    }

    /// <summary>
    /// The time budget multiplied by 10. Example: secTarget 30 with reviveAddSec 5 gives 350;
    /// getCurrentPresentCounts divides by 10 again.
    /// </summary>
    public int getCurrentSecTarget()
    {
        if( currentMissionInfo != null )
        {
            return (currentMissionInfo.secTarget + reviveAddSec + reviveSec) * 10;
        }

        return 0;
    }

    /// <summary>
    /// Collected presents, plus a completion bonus once isWon is set. A Step bonus uses the steps
    /// actually taken: activityBaseStep[3] minus stepsCount. A Time bonus uses the time budget: for
    /// example, [3] = 60 with budget 350 gives 60 - 35 = 25.
    /// </summary>
    public int getCurrentPresentCounts()
    {
        int value = 0;
        value = presentCount;

        if( isWon && currentMissionInfo != null )
        {
            Yodo1Control yodo1Control = Game.Instance.yodo1Control;

            if(currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Step)
            {
                value += yodo1Control.activityBaseStep[3] - stepsCount;
            }else if(currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Time)
            {
                value += yodo1Control.activityBaseSec[3] - Utils.FloorToInt( getCurrentSecTarget()/10.0f );
            }
        }

        return value;
    }

    /// <summary>
    /// Does nothing until hasActivated, and then needs currentMissionInfo to be set. A Step mission
    /// fails once the remaining steps reach zero or less; a Time mission fails once
    /// Score.Instance.score is zero or less. The analytics event fires only on the first failure,
    /// since playerDied stays true until restart.
    /// </summary>
    public void cheackDied()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if(!hasActivated)
        {
            return;
        }

        if(currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Step)
        {
            if( getCurrentStepCount() <= 0)
            {
                if(!playerDied)
                {
                    Yodo1CurrentAnalytics.customEvent( 
                        Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                        new Dictionary<string, string>(){ { "FailedCount", "Step"  } } 
                    );
                }
                
                playerDied = true;
            }
        }else if(currentMissionInfo.action == Yodo1ChallengeMissionInfo.ActionType.Time)
        {
            if(Score.Instance.score <= 0)
            {
                if(!playerDied)
                {
                    Yodo1CurrentAnalytics.customEvent( 
                        Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                        new Dictionary<string, string>(){ { "FailedCount", "Time"  } } 
                    );
                }

                playerDied = true;
            }
        }
    }

    /// <summary>
    /// Reports the revive step as open while an ad is playing or the end view's revive counter is
    /// active in the hierarchy; used by fixedFrameCountUpdate to pause counting.
    /// </summary>
    public bool isActivedReviveMenu()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return false;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return false;
        }

        if(isWatching)
        {
            return true;
        }

        if(yodo1ActivityEndView!=null && yodo1ActivityEndView.reviveMenuCounter.gameObject.activeInHierarchy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores whether the run ended by an exhausted budget or by death, then hides the mission
    /// display even when no revive is offered. A revive is offered at most once per run, and only
    /// when an incentivised ad is available and the end view exists.
    /// </summary>
    public void showReviveMenu(bool isMissionFail)
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return;
        }

        // Stored before the hasRevived check, so a later watchAd always sees the latest reason,
        // even when no menu is shown.
        isMissionFailDead = isMissionFail;
        RefreshMissionDisplay(false);

        if(hasRevived)
        {
            return;
        }

        if(!SteppyAds.IsIncentivisedAvailable()){
            return;
        }

        if( yodo1ActivityEndView!=null )
        {
            yodo1ActivityEndView.showReviveMenu( isMissionFail );
            hasRevived = true;

            if(isMissionFailDead){
                Yodo1Control yodoControl = Game.Instance.yodo1Control;

                switch (Instance.currentMissionInfo.action)
                {
                    case Yodo1ChallengeMissionInfo.ActionType.Step:

                            Yodo1CurrentAnalytics.customEvent( 
                                Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                                new Dictionary<string, string>(){ { "AdForMoreSteps", "Show"  } } 
                            );
                        break;
                    case Yodo1ChallengeMissionInfo.ActionType.Time:
                            Yodo1CurrentAnalytics.customEvent( 
                                Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                                new Dictionary<string, string>(){ { "AdForMoreTime", "Show"  } } 
                            );
                        break;
                }
            }else{

                Yodo1CurrentAnalytics.customEvent( 
                Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk,
                new Dictionary<string, string>(){ { "AdForRevive", "Show"  } } 
                );  
            }
        }
    }

    /// <summary>
    /// Assigns rather than adds a bonus that lifts the budget to config index [2]. Steps: [2] = 180
    /// with target 120 gives 60, total 180. Time adds one extra second, so the total becomes [2] +
    /// 1. It reads currentMissionInfo without a null check.
    /// </summary>
    public int getMoreForRevive()
    {
        int value = 0;
        Yodo1Control yodoControl = Game.Instance.yodo1Control;

        switch (currentMissionInfo.action)
        {
            case Yodo1ChallengeMissionInfo.ActionType.Step:
                reviveAddSteps = yodoControl.activityBaseStep[2] - currentMissionInfo.stepsTarget;
                value = reviveAddSteps;
                break;
            case Yodo1ChallengeMissionInfo.ActionType.Time:
                reviveAddSec = yodoControl.activityBaseSec[2] - currentMissionInfo.secTarget + 1;
                value = reviveAddSec;
                break;
        }

        return value;
    }

    /// <summary>
    /// The bonus budget is granted before the video plays, and only for a budget failure.
    /// isWatching is set here and not cleared anywhere in this class; it pauses frame counting and
    /// keeps isActivedReviveMenu true.
    /// </summary>
    public void watchAd()
    {
        if ( currentMissionInfo != null && isMissionFailDead ) {
            getMoreForRevive();
        }

        isWatching = true;
        Yodo1AdManager.instance.showVideo("ADPOSITION_ACTIVITY_REVIVE");
    }

    /// <summary>
    /// Counts a frame only during live play: run activated, player alive, no revive menu or ad,
    /// countdown animation inactive, gameplay running and death not being reversed.
    /// </summary>
    public void fixedFrameCountUpdate()
    {
        if(!Game.Instance.yodo1Control.isActiveActivity){
            return;
        }

        if (!World.Instance.isActivityWorldType(WorldType.AllWorlds)){
            return;
        }

        if(hasActivated && !playerDied && !isActivedReviveMenu() && !isWatching && !Game.Instance.countdownAnimation.gameObject.activeSelf && Game.Instance.IsInGameplay && !BiPed.Instance.isReversingDeath )
        {
            fixedFrameCount++;
        }
    }

    /// <summary>
    /// One day or more returns the translated day count. Otherwise the result is mm:ss, or hh:mm:ss
    /// when at least an hour remains. Examples: 2 h 5 min 9 s gives "02:05:09", and 4 min 7 s gives
    /// "04:07".
    /// </summary>
    public static string FormattedTimeString(System.TimeSpan span)
    {
        int days = (int)span.TotalDays;

        string str = string.Empty;

        if(days>0){
            return string.Format( Strings.LeftDays.Translation, days );
        }else{
            str = str + span.Minutes.ToString("00") + ":";
            int hours = (int)( span.TotalHours );
            if(hours>0){
                str = hours.ToString("00") + ":" + str;
                str = str + span.Seconds.ToString("00");
            }else{
                str = str + span.Seconds.ToString("00");
            }
        }

        return str;
    }
}
