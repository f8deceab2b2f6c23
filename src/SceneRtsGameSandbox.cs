/*
 * Runs a sandbox RTS scene in which HUD choices set the player's faction, the camera view and
 * which unit or structure is previewed. OnAwake subscribes to HUD and air-strike events, registers
 * one GAME state and selects it, then initialises the offense and defense handlers. Each OnUpdate
 * ticks the state machine, and the GAME update passes the shared input context to both handlers
 * before resetting the HUD unit panel on SELECT or DROP. The air-strike callbacks turn the
 * matching HUD button off while a strike is engaged and back on when it ends.
 */
using UnityEngine;

public class SceneRtsGameSandbox : SceneRtsGameBase
{
    private enum STATE { GAME, PAUSE, MAX };

	[SerializeField]
    private RtsHudSandbox mHud;

    [SerializeField]
    private RtsStateOffense mStateOffense = new RtsStateOffense();


    [SerializeField]
    private RtsStateDefense mStateDefense = new RtsStateDefense();

    private StateMachineDelegate<STATE> mState = new StateMachineDelegate<STATE>((int)STATE.MAX);


    /// <summary>
    /// 检测
    /// </summary>
    public override bool previewShow
    {
        get 
        {
            // Returns false while the cursor is over the unit panel, so no preview shows while the
            // HUD is being hovered.
            return !mHud.IsCursorOnPanelUnits();
        }
    }

    //-------------------------- HUD (TOP/BOTTOM) SUPPORT ---------------------
    #region HUD (TOP/BOTTOM) SUPPORT
    protected override void OnAwake()
    {
        mHud.mOnToggleView += OnHudToggleView;
        mHud.mOnAnyHUDItmDown += OnHudAnyItmDown;
        mHud.mOnToggleOffenseDefense += OnHudFactionToggle;
        mHud.mOnBtnOverworldClicked += OnHudBtnOverworldClicked;
        // The GAME state has to be pushed with its enter, update and exit delegates before it is
        // chosen as nextState on the following line.
        mState.StatePush(STATE.GAME, new StateDelegate(OnStateGameEnter), new StateDelegate(OnStateGameUpdate), new StateDelegate(OnStateGameExit));
        mState.nextState = STATE.GAME;
        
        //---------------
        mStateDefense.Init(mRtsUnitFacade);
        mStateOffense.Init(this, null);

        // The F15 and F16 strikes share the same three handlers, which tell them apart only
        // through the strike's unitType.
        mRtsUnitFacade.airStrikeF15.mOnAirStrikeEngage += OnAirStrikeEngage;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeEngage += OnAirStrikeEngage;

        mRtsUnitFacade.airStrikeF15.mOnAirStrikeDone += OnAirStrikeDone;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeDone += OnAirStrikeDone;

        mRtsUnitFacade.airStrikeF15.mOnAirStrikeDestroyed += OnAirStrikeDestroyed;
        mRtsUnitFacade.airStrikeF16.mOnAirStrikeDestroyed += OnAirStrikeDestroyed;
    }

    protected override void OnStart()
    {
        // Matches the HUD's mode flag to the facade's current side before the fade-in starts.
        mHud.isOffsenseMode = mRtsUnitFacade.isPlayerOffense;

        SceneMgr.Instance.overlayColor = Color.white;
        SceneMgr.Instance.TransitionIn(SceneMgr.TRANSITION.FADE);
    }
    protected override void OnUpdate()
    {
        mState.Update();
    }

    void OnStateGameEnter()
    {

    }


    void OnStateGameUpdate()
    {
        // Both handlers get the same input context every frame, whichever faction is currently
        // selected.
        mStateOffense.OnInputProcess(mInputContext);
        mStateDefense.OnInputProcess(mInputContext);

        // SELECT and DROP both clear the HUD unit panel; every other context leaves it as it is.
        switch (mInputContext.curContext)
        {
            case RTSInputContext.SELECT:
                mHud.UnitPanelReset();
                break;
            case RTSInputContext.DROP:
                mHud.UnitPanelReset();
                break;
        }
    }

	void OnStateGameExit()
	{

	}

	protected override FACTION OnFactionPreviewEval()
    {
        FACTION ret = FACTION.OFFENSE;
        // The top panel previews the opposing side and the bottom panel the player's own side. For
        // example, a player on offense gets DEFENSE from the top panel and OFFENSE from the bottom
        // one. The OFFENSE default is always overwritten.
        if(mHud.isTopPanel)
        {
            ret = mRtsUnitFacade.isPlayerOffense ? FACTION.DEFENSE : FACTION.OFFENSE;
        }
        else
        {
            ret = mRtsUnitFacade.isPlayerOffense ? FACTION.OFFENSE : FACTION.DEFENSE;
        }

        return ret;
    }

    public override UNITS OnUnitPreviewSelected()
    {
        return mHud.unitCur;
    }

    public override STRUCTURES OnStructurePreviewSelected()
    {
        return mHud.structureCur;
    }

    void OnHudAnyItmDown()
    {
        // Any HUD item press clears mPumpInputToGame, and nothing in this scene sets it back.
        mPumpInputToGame = false;
    }

    void OnHudFactionToggle(bool isOffense)
    {
        mRtsUnitFacade.playerFaction = isOffense ? FACTION.OFFENSE : FACTION.DEFENSE;
    }

    void OnHudToggleView(bool isViewTop)
    {
        mCam.ViewTopToggle(isViewTop);
    }

    void OnHudBtnOverworldClicked()
    {
        SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
    }
    #endregion

	//空袭回调
	void OnAirStrikeEngage(UnitAirStrike curAirStrike)
	{
		// The last argument is true when the player is defending, e.g. a defending player gets
		// BtnEnable(type, false, true) while a strike is engaged.
		mHud.BtnEnable(curAirStrike.unitType, false, !mRtsUnitFacade.isPlayerOffense);
	}
	
	void OnAirStrikeDone(UnitAirStrike curAirStrike)
	{
		// Done and destroyed both turn the button back on, so it returns whether the strike
		// finished or was shot down.
		mHud.BtnEnable(curAirStrike.unitType, true, !mRtsUnitFacade.isPlayerOffense);
	}
	
	void OnAirStrikeDestroyed(UnitAirStrike curAirStrike)
	{
		mHud.BtnEnable(curAirStrike.unitType, true, !mRtsUnitFacade.isPlayerOffense);
	}
}
