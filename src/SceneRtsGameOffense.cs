/*
 * Runs an offense battle scene through a StateMachine whose STATE values share their names with
 * the coroutines below. PreGame counts down or waits for the first unit drop, and Game runs a
 * timed battle. The HQ, victory and three defeat states end in a summary window that returns to
 * the overworld. A nested SceneExtension chosen in OnAwake supplies deploy counts, upgrade levels
 * and reward evaluation, so mission and player-base attacks share this flow. mStateOffense holds
 * deployment and casualties; its events, along with those from the HUD, the unit facade and the
 * air strikes, drive the state changes.
 */
using UnityEngine;
using System.Collections;

public class SceneRtsGameOffense : SceneRtsGameBase
{
    [field: SerializeField]
    WndGameEndSummary   mWndSummary;

    [field: SerializeField]
    PoolLblFloating     mLblFloatPooler;

    CfgDefenseLayoutSetup   mLayoutSetup;

    SceneExtension          mSceneExt;
    

    RtsStateOffense         mStateOffense = new RtsStateOffense();
    DropZoneBound           mDropZone;
    RtsHudOffense           mHud;
    TimerCountdown          mTimer = new TimerCountdown();

    /// <summary>
    /// Running total of VP earned for defending units destroyed this battle; extensions read it
    /// through bonusVp.
    /// </summary>
    int                     mBonusVp;


    enum STATE
    {
        StatePreGame,
        StateGame,
        StateHqDestroyed,
        StateVictory,
        StateDefeat,
        StateRetreat,
        StateOutOfTime
    }

    StateMachine<STATE> mState;



    // PROPERTIES ON/////////////////////////////////////////////////////////////////
    public override bool previewShow
    {
        get
        {
            // Hides the placement preview while the cursor is over the units panel.
            return !mHud.IsCursorOnPanelUnits();
        }
    }
    
    public Vector3 dropZonePos{ get { return mDropZone.lookTarget; } }
    // PROPERTIES OFF/////////////////////////////////////////////////////////////////


    // OVERRIDES ON/////////////////////////////////////////////////////////////////
    protected override void OnAwake()
    {
        mDropZone   = FindObjectOfType<DropZoneBound>();
        mLayoutSetup = GetComponent<CfgDefenseLayoutSetup>();
        // mHud has to be set before mSceneExt.Init, because the extension's OnInit writes to the
        // HUD.
        mHud        = GetComponent<RtsHudOffense>();

        mHud.mOnAnyHUDItmDown   += OnHudAnyItmDown;
        mHud.OnBtnEndGameClicked    += OnHudBtnEndGame;

        if(GlobalDataGame.Instance.cfgMissionContent != null)
        {
            // Instantiating an active prefab runs its Awake straight away, so the mission
            // extension has read its config before Init below.
            GameObject extGo = (GameObject)Instantiate( Resources.Load("Game/Prefabs/Misc/GameExtensionMission") );
            extGo.transform.parent      = this.transform;
            mSceneExt = extGo.GetComponent<SceneExtension>();
        } 
        else
        {
            mSceneExt = gameObject.AddComponent<SceneOffenseExtPlayerBase>();
        }
        mSceneExt.Init(this);

        mRtsUnitFacade.OnUnitDestroyed  += OnUnitDefenseDestroyed;
        // Created here but only started once the camera zoom-out finishes.
        mState = new StateMachine<STATE>(this, STATE.StatePreGame);
    }

    protected override void OnStart()
    {
        mRtsUnitFacade.mOnHQHitPtsDepleted += OnHQHitPtsDepleted;
        mRtsUnitFacade.mOnHQDestroyed   += OnHQDestroyed;

        GlobalDataGame gameData = GlobalDataGame.Instance;

        // The opponent's layout is loaded only when layout JSON for it exists.
        if(gameData.cfgOppLayoutJson != null)
        {
            mLayoutSetup.LayoutLoad(gameData.cfgOppLayoutJson, gameData.cfgOppUpgradeProgress);
        }

        mHud.playerInfo = gameData.playerInfoOpponentCur.info;

        CfgUnitDeployInfo cfgDeploy = mSceneExt.unitDeployInfo;
        for(int i = 0; i < (int)UNITS.MAX; i++)
        {
            UNITS unit = (UNITS)i;

            // Seeds each unit panel with the count the extension makes available.
            mHud.UnitPanelCountSet( unit, cfgDeploy.UnitCountGet(unit) );
        }

        mCam.LookAt(mDropZone.lookTarget);
    }

    protected override void OnCamZoomOutDone()
    {
        mState.Start(STATE.StatePreGame);
    }

    protected override void OnUpdate()
    {
        mTimer.Update();
    }
    // OVERRIDES OFF/////////////////////////////////////////////////////////////////


    // CALLBACKS ON/////////////////////////////////////////////////////////////////
    void OnHQHitPtsDepleted()
    {
        mState.nextState = STATE.StateHqDestroyed;
    }

    void OnHQDestroyed()
    {
        mState.nextState = STATE.StateVictory;
    }
    // CALLBACKS OFF/////////////////////////////////////////////////////////////////


    // STATE ON/////////////////////////////////////////////////////////////////
    IEnumerator StatePreGame()
    {
        // Waits for the extension's pre-game step, such as the mission dialog, before the offense
        // state or the countdown starts.
        yield return StartCoroutine( mSceneExt.OnPreGame() );

        mStateOffense.Init(this, mSceneExt.unitDeployInfo);

        mStateOffense.mOnUnitDeployed   += OnUnitOffenseDeployed;
        mStateOffense.mOnUnitDestroyed  += OnUnitOffenseDestroyed;

        // Both air strike types share one set of handlers, and these subscriptions stay for the
        // rest of the scene.
        mRtsUnitFacade.airStrikeF15.mOnAirStrikeEngage += OnAirStrikeEngage;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeEngage   += OnAirStrikeEngage;
        mRtsUnitFacade.airStrikeF15.mOnAirStrikeDone += OnAirStrikeDone;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeDone   += OnAirStrikeDone;

        mRtsUnitFacade.airStrikeF15.mOnAirStrikeDestroyed += AirStrikeAvailabilityEval;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeDestroyed += AirStrikeAvailabilityEval;

        // Ten-second pre-battle countdown; reaching zero moves to StateGame, and a first
        // deployment before then does so sooner through OnUnitOffenseDeployed.
        mTimer.TimerSet(10);
        mTimer.mOnUpdate += OnCountdownGamePre;
        mTimer.mOnUpdate += mHud.TimeSet;

        mHud.lblTimeHeading = "Battle starts in";
        mHud.countdownShow  = true;
        mHud.endGameLbl     = "End Battle";

        while(mState.isUpdating)
        {
            // Input is processed during the countdown so units can be dropped before it ends.
            mStateOffense.OnInputProcess(mInputContext);

            yield return new WaitForEndOfFrame();
        }

        // Both countdown handlers come off once the state stops updating, so the game timer
        // carries only OnCountdownGame.
        mTimer.mOnUpdate -= OnCountdownGamePre;
        mTimer.mOnUpdate -= mHud.TimeSet;
        mHud.countdownShow = false;
    }

    void OnCountdownGamePre(int curTime)
    {
        mHud.lblTime = curTime;

        if(curTime <= 0)
        {
            mState.nextState = STATE.StateGame;
        }
    }

    IEnumerator StateGame()
    {
        mHud.lblTimeHeading = "Battle ends in";
        mHud.endGameLbl = "Retreat";
        mHud.rewardShow = false;

        // Three-minute battle; OnCountdownGame moves to StateOutOfTime at zero.
        mTimer.TimerSet(180);
        mTimer.mOnUpdate += OnCountdownGame;

        while(mState.isUpdating)
        {
            mStateOffense.OnInputProcess(mInputContext);

            // A select or drop resets the HUD's unit selection.
            switch(mInputContext.curContext)
            {
                case RTSInputContext.SELECT:
                    mHud.UnitPanelReset();
                    break;

                case RTSInputContext.DROP:
                    mHud.UnitPanelReset();
                    break;
            }

            yield return new WaitForEndOfFrame();
        }

        mTimer.mOnUpdate -= OnCountdownGame;
    }

    void OnCountdownGame(int curTime)
    {
        mHud.lblTime = curTime;

        if(curTime <= 0)
        {
            mState.nextState = STATE.StateOutOfTime;
        }
    }

    IEnumerator StateHqDestroyed()
    {
        // Freezes units and HUD input in the gap between the HQ running out of hit points and
        // OnHQDestroyed moving to StateVictory.
        mHud.unitsPanelIgnoreInput = true;
        mRtsUnitFacade.UnitsBehaviourDisable();

        while(mState.isUpdating)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator StateVictory()
    {
        // Waits for the extension's victory step, such as the mission's closing dialog, before
        // rewards are evaluated.
        yield return StartCoroutine( mSceneExt.OnGameVictory() );

        int rewardRep = 0;
        int rewardVp  = 0;
        int rewardXp  = 0;

        mSceneExt.RewardEvalVictory(out rewardRep, out rewardVp, out rewardXp);

        UnitCasualtyUpdate();

        mWndSummary.title = "VICTORY!";
        mWndSummary.RewardsSet(rewardRep, rewardVp, rewardXp);
        // The kill bonus is listed apart from the base rewards the extension returned.
        mWndSummary.RewardsBonusSet(0, mBonusVp, 0);
        mWndSummary.UnitCasualtySet(mStateOffense.unitCasualty);
        // Closing the summary returns to the overworld.
        mWndSummary.mOnWndClosed += OverworldSceneGo;
        mWndSummary.WndOpen();

        while(mState.isUpdating)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator StateDefeat()
    {
        DefeatedStateEval();

        while(mState.isUpdating)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator StateRetreat()
    {
        DefeatedStateEval();
        // Set after DefeatedStateEval so it replaces that method's "DEFEATED!" title.
        mWndSummary.title = "RETREAT!";

        while(mState.isUpdating)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }


    IEnumerator StateOutOfTime()
    {
        DefeatedStateEval();
        // Likewise overrides the defeat title for a timeout.
        mWndSummary.title = "Out of Time!";

        while(mState.isUpdating)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }

    void DefeatedStateEval()
    {
        mRtsUnitFacade.UnitsBehaviourDisable();

        int lossesRp; int lossesVp; int lossesXp;
        mSceneExt.RewardEvalDefeat(out lossesRp, out lossesVp, out lossesXp);

        mWndSummary.title = "DEFEATED!";
        mWndSummary.rewardHeading = "Losses:";
        mWndSummary.UnitCasualtySet(mStateOffense.unitCasualty);
        // Losses are shown as magnitudes, e.g. a VP loss of -25 displays as 25.
        mWndSummary.RewardsSet(Mathf.Abs(lossesRp),
                               Mathf.Abs(lossesVp), 
                               Mathf.Abs(lossesXp));
        mWndSummary.RewardsBonusSet(0, 0, 0);
        mWndSummary.mOnWndClosed += OverworldSceneGo;
        mWndSummary.WndOpen();

        UnitCasualtyUpdate();
    }
    // STATE OFF/////////////////////////////////////////////////////////////////

    void UnitCasualtyUpdate()
    {
        // Order matters: the offense state applies casualties to the shared deploy info before the
        // extension sends it.
        mStateOffense.UnitDeployCasualtyApply();
        mSceneExt.UnitCasualtyUpdate();
    }

    // VIRTUALS ON/////////////////////////////////////////////////////////////////
    protected override FACTION OnFactionPreviewEval()
    {
        return FACTION.OFFENSE;
    }

    public override UNITS OnUnitPreviewSelected()
    {
        return mHud.unitSelected;
    }

    public override STRUCTURES OnStructurePreviewSelected()
    {
        // The offense side places no structures.
        return STRUCTURES.NONE;
    }

    protected override void OnUnitPreviewCreated(UnitBase curUnit)
    {
    }

    protected override bool OnUnitPreviewDragged(Transform preview)
    {
        string tag = preview.gameObject.tag;

        // Land, infantry and air previews must lie inside the drop zone; any other tag, such as
        // sea units, is accepted anywhere.
        if(tag == "UNIT_LAND" || tag == "UNIT_LAND_INFANTRY" || tag == "UNIT_AIR")
            return mDropZone.IsWithinZone(preview);

        return true;
    }

    protected override int UnitUpgradeLvlGet(UNITS unit)
    {
        return mSceneExt.UnitUpgradeProgressGet(unit);
    }

    protected override int StructureUpgradeLvlGet(STRUCTURES structure)
    {
        return mSceneExt.StructureUpgradeProgressGet(structure);
    }
    // VIRTUALS OFF/////////////////////////////////////////////////////////////////


    // CALLBACKS ON/////////////////////////////////////////////////////////////////
    void OnUnitOffenseDeployed(UNITS curUnit, int count)
    {
        mHud.UnitPanelCountSet(curUnit, count);
        // The first deployment during the countdown starts the battle early.
        if(mState.curState == STATE.StatePreGame)
        {
            mState.nextState = STATE.StateGame;
        }
    }

    void OnUnitOffenseDestroyed(int remainingUnits)
    {
        // Defeat is decided by hasUnitRemaining once the last offense unit is gone.
        if(!mStateOffense.hasUnitRemaining)
        {
            mState.nextState = STATE.StateDefeat;   
        }
    }

    void OnUnitDefenseDestroyed(UnitBase unit)
    {
        // Only defending units earn bonus VP, valued from the opponent's current attributes for
        // that unit type.
        if(unit.faction == FACTION.OFFENSE)
            return;

        UNITS unitType = unit.unitType;

        int bonusVp = Rewards.UnitDestroyedEvalVp( GlobalDataGame.Instance.OpponentUnitAttrCur(unitType) );
        mBonusVp += bonusVp;

        mLblFloatPooler.Show("+" + bonusVp + "VPs", unit.transform.position, 50f, Color.green);
    }

    void OnHudAnyItmDown()
    {
        // Keeps a tap on a HUD item from also reaching the battlefield.
        mPumpInputToGame = false;
    }

    void OnHudToggleView(bool isViewTop)
    {
        mCam.ViewTopToggle(isViewTop);
    }

    void OnHudBtnEndGame()
    {
        // During the countdown the button leaves straight for the overworld with no rewards or
        // losses, during battle it becomes a retreat, and in other states it does nothing.
        if(mState.curState == STATE.StatePreGame)
        {
            OverworldSceneGo();
        }
        else if(mState.curState == STATE.StateGame)
        {
            mState.nextState = STATE.StateRetreat;
        }
    }

    void OnAirStrikeEngage(UnitAirStrike curAirStrike)
    {
        // Disables that strike type's panel while the strike is under way.
        mHud.UnitPanelEnable(curAirStrike.unitType, false);
    }

    void OnAirStrikeDone(UnitAirStrike curAirStrike)
    {
        // Re-enables the panel if strikes of that type remain, then checks for defeat, since a
        // finished strike may have been the last unit.
        AirStrikeAvailabilityEval(curAirStrike);

        if(!mStateOffense.hasUnitRemaining)
        {
            mState.nextState = STATE.StateDefeat;   
        }
    }

    void AirStrikeAvailabilityEval(UnitAirStrike curAirStrike)
    {
        if(mStateOffense.UnitRemainingGet(curAirStrike.unitType) > 0)
        {
            mHud.UnitPanelEnable(curAirStrike.unitType, true);
        }
    }
    // CALLBACKS OFF/////////////////////////////////////////////////////////////////


    // PRIVATES ON/////////////////////////////////////////////////////////////////
    void OverworldSceneGo()
    {
        // Both are released before the scene changes; for missions this also clears the global
        // mission config.
        mStateOffense.UnInit();
        mSceneExt.UnInit();

        SceneMgr sceneMgr = SceneMgr.Instance;
        sceneMgr.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
        // Music fades over the same duration as the scene transition.
        AudioMgrOB2.Instance.FadeOut( sceneMgr.transitionDuration );
    }

    /// <summary>
    /// Base for the battle's variable parts; as a nested class it can read the scene's private
    /// fields, which the protected properties below pass on to subclasses.
    /// </summary>
    public abstract class SceneExtension : MonoBehaviour
    {
        protected SceneRtsGameOffense   mSceneRts;


        public abstract CfgUnitDeployInfo unitDeployInfo { get; }

        public abstract IEnumerator OnPreGame();

        public abstract IEnumerator OnGameDefeated();

        public abstract IEnumerator OnGameOutOfTime();

        public abstract IEnumerator OnGameVictory();

        public abstract void RewardEvalVictory(out int rewardRep, out int rewardVp, out int rewardXp);

        public abstract void RewardEvalDefeat(out int lossesRp, out int lossesVp, out int lossesXp);


        public abstract int UnitUpgradeProgressGet(UNITS unit);

        public abstract int StructureUpgradeProgressGet(STRUCTURES structure);

        public abstract void UnitCasualtyUpdate();

        /// <summary>
        /// Called from Init after the scene reference is stored, so subclasses can already use hud
        /// and the other properties there.
        /// </summary>
        protected abstract void OnInit();

        public abstract void UnInit();
        

        // PROPERTIES ON/////////////////////////////////////////////////////////////////
        protected bool pumpInputToGame
        {
            set
            {
                mSceneRts.mPumpInputToGame = value;
            }
        }

        protected int bonusVp
        {
            get
            {
                return mSceneRts.mBonusVp;
            }
        }

        protected bool isBordersSliding
        {
            get
            {
                return mSceneRts.mBlackBorders.isSliding;
            }
        }

        /// <summary>
        /// Indexed by UNITS cast to int.
        /// </summary>
        protected int[] unitsDeployed
        {
            get
            {
                return mSceneRts.mStateOffense.unitDeployed;
            }
        }

        /// <summary>
        /// Counts the attacking side's own losses as mStateOffense records them.
        /// </summary>
        protected int[] unitsDestroyed
        {
            get
            {
                return mSceneRts.mStateOffense.unitCasualty;
            }
        }

        protected RtsHudOffense hud
        {
            get
            {
                return mSceneRts.mHud;
            }
        }
        // PROPERTIES OFF/////////////////////////////////////////////////////////////////

        public void Init(SceneRtsGameOffense scene)
        {
            mSceneRts = scene;
            OnInit();
        }

        protected void BordersSlideIn()
        {
            mSceneRts.mBlackBorders.SlideIn(null);
        }

        protected void BordersSlideOut()
        {
            mSceneRts.mBlackBorders.SlideOut(null);
        }
    }
}
