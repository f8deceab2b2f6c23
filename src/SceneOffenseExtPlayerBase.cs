/*
 * Drives an attack on another player's base. The HUD reward preview, the applied rewards and
 * losses, and the server updates for the opponent all come from Rewards evaluations of the two
 * PlayerGameInfo records held by GlobalDataGame. On victory the attacker gains and the opponent is
 * charged a defence loss. On defeat the attacker pays, and the opponent is credited a defence
 * reward plus the VP of each attacking unit destroyed. Either way, a serialized defence log with
 * this battle's per-unit deploy and destroy counts goes to the opponent's account.
 */
using UnityEngine;
using System.Collections;

public class SceneOffenseExtPlayerBase : SceneRtsGameOffense.SceneExtension 
{
    // PROPERTIES ON/////////////////////////////////////////////////////////////////
    public override CfgUnitDeployInfo unitDeployInfo
    {
        get
        {
            // The same object is handed to mStateOffense.Init, so casualties applied there show up
            // in what UnitCasualtyUpdate sends.
            return GlobalDataGame.Instance.cfgMyUnitDeployInfoOffense;
        }
    }
    // PROPERTIES OFF/////////////////////////////////////////////////////////////////
    

    // INTERFACE IMPLEMENT ON/////////////////////////////////////////////////////////////////
    protected override void OnInit()
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;

        int curRep; int curVp; int curXp;
        // Evaluated up front only to display the possible reward in the HUD; nothing is applied
        // here.
        Rewards.AtkEvalReward(gameData.playerGameInfoMine,
                              gameData.playerInfoOpponentCur,
                              out curRep,
                              out curVp,
                              out curXp);

        hud.RewardSet(curRep, curVp, curXp);
    }

    public override IEnumerator OnPreGame()
    {
        NetworkMgrOB2.Instance.ShieldReset();

        yield return null;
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
        yield return null;
    }


    public override int UnitUpgradeProgressGet(UNITS unit)
    {
        return GlobalDataGame.Instance.cfgMyUpgradeProgress.UpgradeLvlCurGet(unit);
    }

    public override int StructureUpgradeProgressGet(STRUCTURES structure)
    {
        return GlobalDataGame.Instance.cfgMyUpgradeProgress.UpgradeLvlCurGet(structure);
    }

    public override void RewardEvalVictory(out int rewardRp, out int rewardVp, out int rewardXp)
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;
        NetworkMgrOB2 netMgr = NetworkMgrOB2.Instance;

        PlayerGameInfo oppInfo = gameData.playerInfoOpponentCur;
        PlayerGameInfo mineInfo = gameData.playerGameInfoMine;
        Rewards.AtkEvalReward(mineInfo,
                              oppInfo,
                              out rewardRp,
                              out rewardVp,
                              out rewardXp);
        // Bonus VP from destroyed defences goes into the player's total but not into the returned
        // rewardVp.
        gameData.MyVictoryPtsUpdate(rewardVp + bonusVp);
        gameData.MyRepUpdate(rewardRp);
        gameData.MyExpUpdate(rewardXp);

        // Removes the beaten opponent through GlobalDataGame; the calls below keep using the local
        // oppInfo reference.
        gameData.OpponentRemove(oppInfo);
        
        int lossRp; int lossVp; int lossXp;
        Rewards.DefEvalLoss(mineInfo, oppInfo, 
                            out lossRp, 
                            out lossVp, 
                            out lossXp);
        // Charges the opponent the defence loss, with their HQ store cap from OppVpCapGet passed
        // as the VP cap.
        netMgr.OpponentVictoryReputationUpdate(oppInfo.info.accountId, 
                                               lossVp, 
                                               lossRp, 
                                               lossXp, 
                                               OppVpCapGet(oppInfo));
        
        // The log is stored on the opponent's account with this player as its opponent, so isWin
        // false records the defence as lost.
        netMgr.OpponentDefenseLogUpdate( oppInfo.info.accountId,             
                                         DefenseLogCreate( mineInfo.info.name,
                                                           mineInfo.info.level,
                                                           false,
                                                           lossVp,
                                                           lossRp,
                                                           lossXp ) );
    }

    public override void RewardEvalDefeat(out int lossRp, out int lossVp, out int lossXp)
    {
        GlobalDataGame gameData = GlobalDataGame.Instance;
        NetworkMgrOB2 netMgr = NetworkMgrOB2.Instance;
        
        PlayerGameInfo oppInfo = gameData.playerInfoOpponentCur;
        PlayerGameInfo mineInfo = gameData.playerGameInfoMine;

        // Sums the VP worth of the attacking units lost: per type, the unit's attributes at the
        // level cfgMyUpgradeProgress gives, valued by UnitDestroyedEvalVp, times unitsDestroyed
        // for that type; e.g. 3 lost units worth 10 VP each add 30.
        int oppBonusVp = 0;
        for( int i = 0; i < (int)UNITS.MAX; i++)
        {
            UNITS unit = (UNITS)i;

            UnitAttr opUnitAttr = gameData.UnitAttrLvlGet(unit, gameData.cfgMyUpgradeProgress.UpgradeLvlCurGet(unit));

            oppBonusVp += Rewards.UnitDestroyedEvalVp(opUnitAttr) * unitsDestroyed[i];
        }
         
        int defRp; int defVp; int defXp;
        Rewards.DefEvalReward(mineInfo, oppInfo, out defRp, out defVp, out defXp);
        // The defender is credited its defence reward plus that kill bonus, and the log below
        // records the same totals with isWin true.
        netMgr.OpponentVictoryReputationUpdate(oppInfo.info.accountId, 
                                               defVp + oppBonusVp, 
                                               defRp, 
                                               defXp, 
                                               OppVpCapGet(oppInfo));

        netMgr.OpponentDefenseLogUpdate( oppInfo.info.accountId,             
                                         DefenseLogCreate( mineInfo.info.name,
                                                           mineInfo.info.level,
                                                           true,
                                                           defVp + oppBonusVp,
                                                           defRp,
                                                           defXp ) );

        // The loss values go through the same update calls used for rewards, so their sign is
        // whatever AtkEvalLoss returns; the summary window shows absolute values.
        Rewards.AtkEvalLoss(mineInfo, oppInfo,
                            out lossRp,
                            out lossVp,
                            out lossXp);

        gameData.MyVictoryPtsUpdate(lossVp);
        gameData.MyRepUpdate(lossRp);
        gameData.MyExpUpdate(lossXp);
    }

    public override void UnitCasualtyUpdate()
    {
        // Runs after UnitDeployCasualtyApply in SceneRtsGameOffense.UnitCasualtyUpdate and sends
        // the shared offense deploy info to the server as JSON.
        NetworkMgrOB2.Instance.UnitDeployInfoSetOffense( unitDeployInfo.JsonSerialize() );
    }

    public override void UnInit()
    {

    }
    // INTERFACE IMPLEMENT OFF/////////////////////////////////////////////////////////////////

    string DefenseLogCreate(string oppName, int oppLvl, bool isWin, int vp, int rp, int xp)
    {
        // The per-unit counts come from this battle's offense state arrays, indexed by UNITS.
        DefenseLog log = new DefenseLog(oppName, oppLvl, isWin, vp, rp, xp);

        for( int i = 0; i < (int)UNITS.MAX; i++)
        {
            UNITS unit = (UNITS)i;

            log.UnitDeployedSet(unit, unitsDeployed[i]);
            log.UnitDestroyedSet(unit, unitsDestroyed[i]);
        }

        return log.JsonSerialize();
    }

    int OppVpCapGet(PlayerGameInfo oppInfo)
    {
        // Maps the opponent's player level to an HQ level and returns that level's store cap,
        // which both reputation updates pass as the VP cap.
        int hqLvl = UnitHQ.HQLvlPlayerLvlEval(oppInfo.info.level);
        HQAttr hqAttr = GlobalDataGame.Instance.HQAttrGet(hqLvl);

        return hqAttr.mStoreCap;
    }
}
