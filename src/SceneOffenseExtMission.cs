/*
 * Runs a scripted mission inside the offense battle, taking unit counts, rewards and upgrade
 * levels from the mission config held by GlobalDataGame. Before the battle and after a victory it
 * plays a dialog sequence while the black borders are in and game input is blocked. Awake builds
 * the deploy info before SceneRtsGameOffense calls Init, which then runs OnInit. UnInit clears the
 * mission config, so the next offense scene falls back to the player-base extension.
 */
using UnityEngine;
using System.Collections;

public class SceneOffenseExtMission : SceneRtsGameOffense.SceneExtension 
{
    DialogSequence      mDialogSequence;

    CfgUnitDeployInfo   mDeployInfo;

    string              mCfgDialogPre;
    string              mCfgDialogPost;

    CfgMission          mCfgMission;


    // PROPERTIES ON/////////////////////////////////////////////////////////////////
    public override CfgUnitDeployInfo unitDeployInfo
    {
        get
        {
            return mDeployInfo;
        }
    }
    // PROPERTIES OFF/////////////////////////////////////////////////////////////////


    // MONOBEHAVIOURS ON/////////////////////////////////////////////////////////////////
    void Awake()
    {
        mDialogSequence = GetComponentInChildren<DialogSequence>();
        // Kept hidden until the pre-game dialog needs it.
        mDialogSequence.gameObject.SetActive(false);

        mCfgMission = GlobalDataGame.Instance.cfgMissionContent;

        mDeployInfo = new CfgUnitDeployInfo();
        // mAdditionalUnits is read by UNITS index, so it needs at least UNITS.MAX entries.
        for(int i = 0; i < (int)UNITS.MAX; i++)
        {
            mDeployInfo.UnitCountSet((UNITS)i, mCfgMission.mAdditionalUnits[i]);
        }
    }
    // MONOBEHAVIOURS OFF/////////////////////////////////////////////////////////////////


    // INTERFACE IMPLEMENT ON/////////////////////////////////////////////////////////////////
    protected override void OnInit()
    {
        hud.playerInfoShowRank  = false;
        // Mission battles show zero reputation in the HUD reward preview.
        hud.RewardSet(0, mCfgMission.mRewardVp, mCfgMission.mRewardXp);
    }

    public override IEnumerator OnPreGame()
    {
        hud.UnDock();

        BordersSlideIn();
        while(isBordersSliding)
        {
            // Set on every waiting frame so taps during the cinematic do not reach the
            // battlefield.
            pumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }

        CfgDialogContents content = mCfgMission.mDialogPre;
        
        // Puts the player's name and rank in place of the #NAME# token in the first speech and
        // writes the result back into the mission config's own content.
        string firstContent = content.contents[0].mSpeeches[0];
        firstContent = firstContent.Replace("#NAME#", GlobalDataGame.Instance.myNameRank);
        content.contents[0].mSpeeches[0] = firstContent;

        mDialogSequence.ContentSet(content);
        mDialogSequence.gameObject.SetActive(true);
        mDialogSequence.Next();

        // Input stays blocked until the player has stepped through every line of the dialog.
        while(!mDialogSequence.isDone)
        {
            pumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }

        mDialogSequence.gameObject.SetActive(false);

        hud.Dock();

        BordersSlideOut();
    }

    public override IEnumerator OnGameDefeated()
    {
        yield return null;
    }

    public override IEnumerator OnGameOutOfTime()
    {
        yield return null;
    }

    public override IEnumerator OnGameVictory()
    {
        // The units panel is locked for the whole closing dialog and unlocked again before the
        // borders slide out.
        hud.unitsPanelIgnoreInput = true;
        hud.UnDock();

        BordersSlideIn();
        while(isBordersSliding)
        {
            pumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }

        CfgDialogContents content = mCfgMission.mDialogPost;
        mDialogSequence.ContentSet(content);
        mDialogSequence.TransitionIn();
        mDialogSequence.Next();

        while(!mDialogSequence.isDone)
        {
            pumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }

        mDialogSequence.gameObject.SetActive(false);

        hud.Dock();
        hud.unitsPanelIgnoreInput = false;

        BordersSlideOut();
    }

    public override int UnitUpgradeProgressGet(UNITS unit)
    {
        return mCfgMission.mUpgradeProgress.UpgradeLvlCurGet(unit);
    }

    public override int StructureUpgradeProgressGet(STRUCTURES structure)
    {
        return mCfgMission.mUpgradeProgress.UpgradeLvlCurGet(structure);
    }

    public override void RewardEvalVictory(out int rewardRep, out int rewardVp, out int rewardXp)
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;

        rewardRep = 0;
        // The returned VP leaves out the kill bonus, which the summary shows separately, but the
        // player's total is credited with both, e.g. 100 mission VP and a 30 bonus add 130.
        rewardVp  = mCfgMission.mRewardVp;
        rewardXp  = mCfgMission.mRewardXp;
        gameData.MyVictoryPtsUpdate(rewardVp + bonusVp);
        gameData.MyExpUpdate(rewardXp);

        // A current id of -1 means no mission is set; otherwise progress becomes the next mission
        // id, e.g. finishing mission 2 records 3.
        if(gameData.missionIdCur != -1)
        {
            gameData.missionProgress = gameData.missionIdCur + 1;
        }
    }

    public override void RewardEvalDefeat(out int lossesRp, out int lossesVp, out int lossesXp)
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;

        // Mission defeats cost nothing and report zero losses.
        lossesRp = 0;
        lossesVp = 0;
        lossesXp = 0;

        gameData.MyVictoryPtsUpdate(lossesVp);
    }

    public override void UnitCasualtyUpdate()
    {
        print("IGNORE");
    }

    public override void UnInit()
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;
        // With this cleared, SceneRtsGameOffense.OnAwake picks the player-base extension next
        // time.
        gameData.cfgMissionContent  = null;
        gameData.missionIdCur       = -1;
    }
    // INTERFACE IMPLEMENT OFF/////////////////////////////////////////////////////////////////

}
