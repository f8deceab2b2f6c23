/*
 * Shows an opponent's base for scouting, with selection of defense-layer objects and buttons that
 * lead to the attack, overworld or home-base scenes. OnAwake gets the layout setup and HUD from
 * the same GameObject and hooks up the button events. When the player is not visiting, it also
 * computes attack rewards from the player's and the opponent's info and shows them. OnStart loads
 * the opponent layout if JSON exists, fills in the HUD player info and aims the camera at the HQ.
 * Faction, unit and structure previews are all disabled.
 */
using UnityEngine;

public class SceneRtsGameScout : SceneRtsGameBase
{
    //--------------
    private RtsHudScout mHud;
    private AbstractRTSObject mSelectedUnit = null;
    private CfgDefenseLayoutSetup mLayoutSetup;


    protected override void OnAwake()
    {
        // Both components must sit on this GameObject, because GetComponent returns null otherwise
        // and the event hookups below would throw.
        mLayoutSetup = GetComponent<CfgDefenseLayoutSetup>();

        GlobalDataGame gdData = GlobalDataGame.Instance;
        mHud = GetComponent<RtsHudScout>();
        mHud.OnBtnOverworldClicked += OnBtnOverworldClicked;
        mHud.OnBtnAttackClicked += OnBtnAttackClicked;
        mHud.OnBtnBackToBaseClicked += OnBtnBackToBaseClicked;
        mHud.isVisiting = gdData.isVisiting;

        // 金币胜利奖励
        if(!gdData.isVisiting)
        {
            PlayerGameInfo opponent = gdData.playerInfoOpponentCur;
            PlayerGameInfo mine = gdData.playerGameInfoMine;
            int rewardRep, rewardVp, rewardXp;
            // The three reward values come back through out parameters and are passed to the HUD
            // together.
            Rewards.AtkEvalReward(mine, opponent, out rewardRep, out rewardVp, out rewardXp);
            mHud.RewardSet(rewardRep, rewardVp, rewardXp);
        }
        
    }

    protected override void OnStart()
    {
        GlobalDataGame gdData = GlobalDataGame.Instance;

        // 加载布局
        if (gdData.cfgOppLayoutJson != null)
        {
            mLayoutSetup.LayoutLoad(gdData.cfgOppLayoutJson, gdData.cfgOppUpgradeProgress);
        }

        // playerInfoOpponentCur is dereferenced here even when visiting, so it has to be set
        // before this scene starts.
        mHud.playerInfo = gdData.playerInfoOpponentCur.info;

        if (mRtsUnitFacade.structureHQ != null)
        {
            mCam.LookAt(mRtsUnitFacade.structureHQ.position);
        }
    }
    protected override void OnUpdate()
    {
        Vector2 scrnPos = mInputContext.scrnPosCur;
        // Only SELECT is handled here; every other context does nothing in this scene.
        switch (mInputContext.curContext)
        {
            case RTSInputContext.SELECT:
                UnitSelectEval(scrnPos);
                break;
        }
    }

    protected override FACTION OnFactionPreviewEval()
    {
        return FACTION.NEUTRAL;
    }

    public override UNITS OnUnitPreviewSelected()
    {
        return UNITS.NONE;
    }

    public override STRUCTURES OnStructurePreviewSelected()
    {
        return STRUCTURES.NONE;
    }

    /// <summary>
    /// 此场景不需要检测
    /// </summary>
    public override bool previewShow
    {
        get
        {
            return false;
        }
    }


    void UnitSelectEval(Vector2 scrnPos)
    {
        // The hit-test covers only the defense unit layer.
        AbstractRTSObject curUnit = UnitMgrCollection.RTSObjectGet<AbstractRTSObject>(scrnPos, mRtsUnitFacade.layerUnitDefense);
        // Hitting the same object, or null twice in a row, returns early so the select and
        // deselect callbacks are not fired again each frame.
        if (curUnit == mSelectedUnit)
        {
            return;
        }

        //  前一个对象状态还原
        if (mSelectedUnit != null)
        {
            mSelectedUnit.OnDeSelected();
        }

        mSelectedUnit = curUnit;

        //  后一个对象的UI变化
        if (mSelectedUnit != null)
        {
            mSelectedUnit.OnSelectedIndividual();
        }
    }

    //-------------------- ACTION BUTTON RESPONSE --------------------
    void OnBtnAttackClicked()
    {
        SceneMgr.Instance.SetNextScene("SceneRTSGameOffense", SceneMgr.TRANSITION.FADE);
    }

    void OnBtnOverworldClicked()
    {
        SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
    }

    void OnBtnBackToBaseClicked()
    {
        SceneMgr.Instance.SetNextScene("SceneRTSGameDefense", SceneMgr.TRANSITION.FADE);
    }
}
