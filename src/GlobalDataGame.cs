/*
 * Keeps the player's session data for every scene in one lazily created object. This covers
 * layouts, offense and defense deployment, own and opponent upgrade progress, player info,
 * opponents and victory points, plus unit and structure attribute tables loaded from Resources.
 * Instance spawns a prefab on first use, keeps it across scene loads, and runs Init, which loads
 * the tables and then applies defaults through DataDefaultInit. GameInfoInit later replaces those
 * defaults with server data. The My... methods change values and raise events, and the rest look
 * up attributes or map unit tags to graphs, layers and categories.
 */
using UnityEngine;
using System;

public sealed class GlobalDataGame : MonoBehaviour
{
    /// <summary>
    /// Inspector masks that SurfaceLayerMaskGet uses to pick the surface a unit moves over.
    /// </summary>
    [SerializeField, Header("Layers")]
    private LayerMask mLayerTerrain;

    [SerializeField]
    private LayerMask mLayerSea;

    /// <summary>
    /// Its text serves as the default layout for DataDefaultInit and cfgDefaultLayoutJson.
    /// </summary>
    [SerializeField]
    private TextAsset mLayoutDefault;

    // === DETAIL: Overworld-exclusive fields ===
    /** cfg of my local map setting */
    private string mCfgMyLayoutJson = null;

    // === DETAIL: Common data ===

    /** deployment information mine for offense */
    private CfgUnitDeployInfo mCfgMyDeployInfoOffense = null;

    /** deployment information mine for defense */
    private CfgUnitDeployInfo mCfgMyDeployInfoDefense = null;

    /** curremt upgrade progress mine */
    private CfgUpgradeProgress mCfgMyUpgradeProg = CfgUpgradeProgress.defaultProgress;

    /** Rank/Name of my info */
    private PlayerInfo mPlayerInfoMy = null;

    /** player opponents */
    private PlayerGameInfo[] mPlayerOpponents = null;

    /** current selected opponent */
    private PlayerGameInfo mPlayerInfoOpponentCur;

    /** currency 1 */
    private int mVictoryPts = 0;

    /** defense logs for self */
    private DefenseLog[] mDefenseLogs;

    /** VictoryPts */
    private string mDateCollectedResourceVP = string.Empty;

    /// <summary>
    /// Used until GameInfoInit stores the value it is given.
    /// </summary>
    private int mScanCost = 10;

    /** flag that indicates this client is visiting another player */
    private bool mIsVisiting;

    // === DETAIL: RTS-exclusive fields ===
    /** cfg of opponent layout */
    private string mCfgOppLayoutJson = null;

    /** cfg of opponent upgrade progress */
    private CfgUpgradeProgress mCfgOppUpgradeProg = CfgUpgradeProgress.defaultProgress;

    /// <summary>
    /// Loaded once in Init; every attribute and HQ lookup below reads these tables.
    /// </summary>
    private CfgUnitInfoCollection mCfgUnitInfoCollection = null;
    private CfgStructureInfoCollection mCfgStructInfoCollection = null;
    private CfgMission mCfgMissionContent = null;

    // callbacks
    public event Action<int> mOnVictoryPtsUpdate = null;
    /// <summary>
    /// Like the victory points event above, each of these is raised by its My... update method with
    /// the new value.
    /// </summary>
    public event Action<int> mOnRepUpdate = null;
    public event Action<int> mOnExpUpdate = null;
    public event Action<UNITS, int> mOnUpgradeUpdateUnit = null;
    public event Action<STRUCTURES, int> mOnUpgradeUpdateStruct = null;
    public event Action<int> mOnExpLevelUp = null;

    /// <summary>
    /// Forwards handlers to the current offense deploy info, which must already exist; Init creates
    /// it through DataDefaultInit.
    /// </summary>
    public event Action<UNITS, int> OnUnitDeployUpdOff
    {
        add { mCfgMyDeployInfoOffense.mOnUnitCountUpd += value; }
        remove { mCfgMyDeployInfoOffense.mOnUnitCountUpd -= value; }
    }

    public event Action<UNITS, int> OnUnitDeployUpdDef
    {
        add { mCfgMyDeployInfoDefense.mOnUnitCountUpd += value; }
        remove { mCfgMyDeployInfoDefense.mOnUnitCountUpd -= value; }
    }

    public event Action<STRUCTURES, int> OnStructureDeployUpdDef
    {
        add { mCfgMyDeployInfoDefense.mOnStructureCountUpd += value; }
        remove { mCfgMyDeployInfoDefense.mOnStructureCountUpd -= value; }
    }

    // -------------------------------------------------------------------------
    // singleton stuff

    public static GlobalDataGame Instance
    {
        get
        {
            // After OnApplicationQuit the getter returns null instead of spawning a new prefab
            // while objects are being torn down.
            if (GlobalDataGame.mIsShuttingDown)
            {
                return null;
            }

            if (GlobalDataGame.mInstance == null)
            {
                // The Resources path must hold a GameObject prefab carrying this component;
                // DontDestroyOnLoad keeps it alive through scene changes.
                GameObject tmp = (GameObject)GameObject.Instantiate(Resources.Load("Game/Prefabs/Misc/GlobalData"));
                DontDestroyOnLoad(tmp);
                GlobalDataGame.mInstance = tmp.GetComponent<GlobalDataGame>();
                // Init runs after mInstance is assigned, so anything reached from Init that reads
                // Instance gets this object rather than a second copy.
                mInstance.Init();
            }

            return GlobalDataGame.mInstance;
        }
    }

    private static GlobalDataGame mInstance = null;

    public LayerMask layerLand { get { return mLayerTerrain; } }

    public LayerMask layerSea { get { return mLayerSea; } }

    public string cfgDefaultLayoutJson { get { return mLayoutDefault.text; } }

    public string cfgMyLayoutJson
    {
        get { return mCfgMyLayoutJson; }
        set { mCfgMyLayoutJson = value; }
    }

    public CfgUnitDeployInfo cfgMyUnitDeployInfoOffense
    {
        get { return mCfgMyDeployInfoOffense; }
    }

    public CfgUnitDeployInfo cfgMyUnitDeployInfoDefense
    {
        get { return mCfgMyDeployInfoDefense; }
    }

    public CfgUpgradeProgress cfgMyUpgradeProgress
    {
        get { return mCfgMyUpgradeProg; }
    }

    public string cfgOppLayoutJson
    {
        get { return mCfgOppLayoutJson; }
        set { mCfgOppLayoutJson = value; }
    }

    public CfgMission cfgMissionContent
    {
        get { return mCfgMissionContent; }
        set { mCfgMissionContent = value; }
    }

    public CfgUpgradeProgress cfgOppUpgradeProgress
    {
        get { return mCfgOppUpgradeProg; }
        set { mCfgOppUpgradeProg = value; }
    }

    public string myNameRank
    {
        // Needs mPlayerInfoMy, which DataDefaultInit sets; yields the rank text, a space, then the
        // name.
        get { return PlayerInfo.RankGet(mPlayerInfoMy.level) + " " + mPlayerInfoMy.name; }
    }

    public PlayerInfo playerInfoMine
    {
        get { return mPlayerInfoMy; }
    }

    public PlayerGameInfo playerGameInfoMine
    {
        get
        {
            // Builds a fresh PlayerGameInfo on every read from the current info and points.
            return new PlayerGameInfo(mPlayerInfoMy, mVictoryPts);
        }
    }

    public PlayerGameInfo[] playerInfoOpponents
    {
        get { return mPlayerOpponents; }
        set { mPlayerOpponents = value; }
    }

    public PlayerGameInfo playerInfoOpponentCur
    {
        get { return mPlayerInfoOpponentCur; }
        set { mPlayerInfoOpponentCur = value; }
    }

    public int victoryPts
    {
        get { return mVictoryPts; }
        // Clamped between 0 and the storage cap for the current player level; if that cap were
        // 1000, setting 1200 would store 1000 and setting -50 would store 0.
        set { mVictoryPts = Mathf.Clamp(value, 0, UnitHQ.VpStoreCapGet(mPlayerInfoMy.level)); }
    }

    public string dateCollectedResourceVP
    {
        get { return mDateCollectedResourceVP; }
        set { mDateCollectedResourceVP = value; }
    }

    public int missionProgress
    {
        // PlayerPrefs returns 0 when the key was never saved.
        get { return PlayerPrefs.GetInt(GameDefs.PREFS_MISSION_PROG); }
        set
        {
            int progress = PlayerPrefs.GetInt(GameDefs.PREFS_MISSION_PROG);

            // Progress only moves forward: storing 3 over a saved 5 leaves 5.
            if(value > progress)
            {
                PlayerPrefs.SetInt(GameDefs.PREFS_MISSION_PROG, value);
            }
        }
    }

    /// <summary>
    /// Starts at -1 until a mission id is assigned.
    /// </summary>
    private int mMissionIdCur = -1;
    public int missionIdCur
    {
        get { return mMissionIdCur; }
        set { mMissionIdCur = value; }
    }

    public DefenseLog[] defenseLogs
    {
        get { return mDefenseLogs; }
        set { mDefenseLogs = value; }
    }

    public bool isVisiting
    {
        get { return mIsVisiting; }
        set { mIsVisiting = value; }
    }

    public int scanCostVp { get { return mScanCost; } }

    // =========================================================================
    public bool isTutorialCompleted
    {
        // Stored as 1 or 0; a missing key reads as 0, meaning not completed.
        get { return PlayerPrefs.GetInt(GameDefs.PREFS_COMPLETED_TUT) == 1; }
        set { PlayerPrefs.SetInt(GameDefs.PREFS_COMPLETED_TUT, (value) ? 1 : 0); }
    }

    private static bool mIsShuttingDown = false;

    void OnApplicationQuit()
    {
        // This static flag is what Instance checks before creating anything.
        mIsShuttingDown = true;
    }

    private void Init()
    {
        // Resets session fields before the tables load. DataDefaultInit must come after the
        // structure table loads, because setting deploy info reads HQ capacities from it.
        mCfgOppLayoutJson = null;

        mCfgMyDeployInfoOffense = null;
        mCfgMyDeployInfoDefense = null;
        mCfgMyUpgradeProg = CfgUpgradeProgress.defaultProgress;
        mCfgOppUpgradeProg = CfgUpgradeProgress.defaultProgress;

        mPlayerInfoMy = null;
        mPlayerOpponents = null;

        // Each TextAsset's text is parsed as JSON into its table.
        TextAsset text = (TextAsset)Resources.Load("Game/CfgUnitAttributes");
        mCfgUnitInfoCollection = CfgUnitInfoCollection.JsonDeserialize(text.text);
        text = (TextAsset)Resources.Load("Game/CfgStructureAttributes");
        mCfgStructInfoCollection = CfgStructureInfoCollection.JsonDeserialize(text.text);
        mCfgMissionContent = null;
        DataDefaultInit();
    }

    public void GameInfoInit(
        string jsonLayout, 
        string jsonDeployOff, 
        string jsonDeployDef, 
        string jsonUpgrade, 
        int vps, 
        string vpCollectedDate,
        PlayerGameInfo[] opponents,
        string rewardCfg,
        int scanCost)
    {
        print("GAME INFO INIT VPS:" + vps + " DATE:" + vpCollectedDate);
        // A null layout keeps the previous one, while the other JSON strings are always parsed and
        // replace their data.
        if (jsonLayout != null)
        {
            mCfgMyLayoutJson = jsonLayout;
        }

        // Capacities come from the HQ level of the player info already stored, so MyPlayerInfoInit
        // should run before this call for the right level; the victory points cap below depends on
        // it too.
        UnitDeployInfoSetOff(CfgUnitDeployInfo.JsonDeserialize(jsonDeployOff));
        UnitDeployInfoSetDef(CfgUnitDeployInfo.JsonDeserialize(jsonDeployDef));

        mCfgMyUpgradeProg = CfgUpgradeProgress.JsonDeserialize(jsonUpgrade);

        // The loop only logs the opponents; default entries mark empty slots, the same value
        // OpponentRemove writes.
        for (int i = 0; i < opponents.Length; i++)
        {
            if(opponents[i] != default(PlayerGameInfo))
            {
                print("OPP " + i + " :" + opponents[i].info.name);
            }
            else
            {
                print("OPP " + i + " : Empty");
            }
        }

        victoryPts = vps;
        // With no date given, the collection clock starts now.
        if(!string.IsNullOrEmpty(vpCollectedDate))
        {
            mDateCollectedResourceVP = vpCollectedDate;
        }
        else
        {
            mDateCollectedResourceVP = DateTimeElapsed.DateUtcNowGet();
        }

        mPlayerOpponents = opponents;

        Rewards.Init(rewardCfg);

        mScanCost = scanCost;
    }

    void UnitDeployInfoSetOff(CfgUnitDeployInfo deployInfo)
    {
        // The old object is handed to CloneEvents with the replacement before the swap, so
        // handlers attached through the deploy events can carry over.
        if (mCfgMyDeployInfoOffense != null)
        {
            mCfgMyDeployInfoOffense.CloneEvents(deployInfo);
        }
        mCfgMyDeployInfoOffense = deployInfo;
        // The HQ level is derived from the player level, and its offense capacity becomes the
        // space limit.
        int hqLvl = UnitHQ.HQLvlPlayerLvlEval(mPlayerInfoMy.level);
        mCfgMyDeployInfoOffense.spaceCapacity = mCfgStructInfoCollection.HQAttrGet(hqLvl).mOffCapacity;
    }

    void UnitDeployInfoSetDef(CfgUnitDeployInfo deployInfo)
    {
        if (mCfgMyDeployInfoDefense != null)
        {
            mCfgMyDeployInfoDefense.CloneEvents(deployInfo);
        }
        mCfgMyDeployInfoDefense = deployInfo;
        int hqLvl = UnitHQ.HQLvlPlayerLvlEval(mPlayerInfoMy.level);
        mCfgMyDeployInfoDefense.spaceCapacity = mCfgStructInfoCollection.HQAttrGet(hqLvl).mDefCapacity;
    }

    public void DataDefaultInit()
    {
        // Player info is set first, because the deploy setters and the victoryPts clamp both read
        // its level.
        mPlayerInfoMy = new PlayerInfo(0x01, "New Player", 0, 0);
        mCfgMyLayoutJson = mLayoutDefault.text;
        UnitDeployInfoSetOff(CfgUnitDeployInfo.defaultInfo);
        UnitDeployInfoSetDef(CfgUnitDeployInfo.defaultInfo);
        mCfgMyUpgradeProg = CfgUpgradeProgress.defaultProgress;
        // Goes through the clamped setter, so 500 is cut down if the cap for the new player's
        // level is lower.
        victoryPts = 500;
        mDateCollectedResourceVP = DateTimeElapsed.DateUtcNowGet();
    }

    public void MyPlayerInfoInit(PlayerInfo playerInfo)
    {
        mPlayerInfoMy = playerInfo;
    }

    public void MyVictoryPtsUpdate(int vpUpd)
    {
        // The delta passes through the clamp, so subscribers receive the stored value; at 990 with
        // a cap of 1000, adding 50 reports 1000.
        victoryPts += vpUpd;
        if(mOnVictoryPtsUpdate != null)
        {
            mOnVictoryPtsUpdate(mVictoryPts);
        }
    }

    public void MyExpUpdate(int expUpd)
    {
        // When ExpUpdate reports a level change, the level-up event fires before the experience
        // event.
        bool lvlUpdated = mPlayerInfoMy.ExpUpdate(expUpd);
        if (lvlUpdated && mOnExpLevelUp != null)
        {
            mOnExpLevelUp(mPlayerInfoMy.level);
        }

        if (mOnExpUpdate != null)
        {
            mOnExpUpdate(mPlayerInfoMy.expCur);
        }
    }

    public void MyRepUpdate(int repUpd)
    {
        print("REP UPDATE:" + repUpd);
        mPlayerInfoMy.RepUpdate(repUpd);
        if (mOnRepUpdate != null)
        {
            mOnRepUpdate(mPlayerInfoMy.rep);
        }
    }

    public void MyUpgradeProgressReset()
    {
        mCfgMyUpgradeProg = CfgUpgradeProgress.defaultProgress;
    }

    public void MyUpgradeProgressUpdate(UNITS unit, int unitLvl)
    {
        // Stores the level, then notifies unit subscribers; the log line counts them.
        mCfgMyUpgradeProg.UpgradeLvlCurSet(unit, unitLvl);

        if (mOnUpgradeUpdateUnit != null)
        {
            Debug.Log("SUBSCRIBERS:" + mOnUpgradeUpdateUnit.GetInvocationList().Length);
            mOnUpgradeUpdateUnit(unit, unitLvl);
        }
    }

    public void MyUpgradeProgressUpdate(STRUCTURES structure, int unitLvl)
    {
        mCfgMyUpgradeProg.UpgradeLvlCurSet(structure, unitLvl);

        if (mOnUpgradeUpdateStruct != null)
        {
            mOnUpgradeUpdateStruct(structure, unitLvl);
        }
    }

    public UnitAttr MyUnitAttrCur(UNITS curUnit)
    {
        int curUnitLvl = mCfgMyUpgradeProg.UpgradeLvlCurGet(curUnit);
        return UnitAttrLvlGet(curUnit, curUnitLvl);
    }

    public UnitAttr MyUnitAttrNxt(UNITS curUnit, out bool exceededLvl)
    {
        int curUnitLvl = mCfgMyUpgradeProg.UpgradeLvlCurGet(curUnit);
        // Asks for one level above the current one; exceededLvl comes back from AttrLvlGet for the
        // case where that level lies past the table.
        return UnitAttrLvlGet(curUnit, (curUnitLvl + 1), out exceededLvl);
    }

    public UnitAttr OpponentUnitAttrCur(UNITS curUnit)
    {
        int oppCurUnitLvl = mCfgOppUpgradeProg.UpgradeLvlCurGet(curUnit);
        // Uses the opponent's progress, which stays at the default until cfgOppUpgradeProgress is
        // assigned.
        return UnitAttrLvlGet(curUnit, oppCurUnitLvl);
    }

    public UnitAttr MyStructureAttrCur(STRUCTURES structure)
    {
        int unitLvlCur = mCfgMyUpgradeProg.UpgradeLvlCurGet(structure);
        return StructureAttrLvlGet(structure, unitLvlCur);
    }

    public UnitAttr MyStructureAttrNxt(STRUCTURES structure, out bool exceededLvl)
    {
        int unitLvlCur = mCfgMyUpgradeProg.UpgradeLvlCurGet(structure);
        return StructureAttrLvlGet(structure, (unitLvlCur + 1), out exceededLvl);
    }

    public void OpponentRemove(PlayerGameInfo oppInfo)
    {
        // With no opponents list there is nothing to remove.
        if (mPlayerOpponents == null)
        {
            return;//assert
        }

        for (int i = 0; i < mPlayerOpponents.Length; i++)
        {
            if (mPlayerOpponents[i] == oppInfo)// need to remove this opponent
            {
                // The first match is replaced by the default value instead of shrinking the array,
                // so slot positions stay fixed.
                mPlayerOpponents[i] = default(PlayerGameInfo);
                break;
            }
        }
    }

    public CfgUnitInfo UnitInfoGet(UNITS unit)
    {
        return mCfgUnitInfoCollection.UnitInfoGet(unit);
    }

    public UnitAttr UnitAttrLvlGet(UNITS unit, int lvl)
    {
        return (mCfgUnitInfoCollection.UnitInfoGet(unit).AttrLvlGet(lvl));
    }

    public UnitAttr UnitAttrLvlGet(UNITS unit, int lvl, out bool exceedLvl)
    {
        return (mCfgUnitInfoCollection.UnitInfoGet(unit).AttrLvlGet(lvl, out exceedLvl));
    }

    public int HQMaxLvl { get { return mCfgStructInfoCollection.hqMaxLvl; } }

    public HQAttr HQAttrGet(int hqLvl)
    {
        return mCfgStructInfoCollection.HQAttrGet(hqLvl);
    }

    public CfgUnitInfo StructureInfoGet(STRUCTURES structure)
    {
        return mCfgStructInfoCollection.InfoGet(structure);
    }

    public UnitAttr StructureAttrLvlGet(STRUCTURES structure, int lvl)
    {
        return (mCfgStructInfoCollection.InfoGet(structure).AttrLvlGet(lvl));
    }

    public UnitAttr StructureAttrLvlGet(STRUCTURES structure, int lvl, out bool exceedLvl)
    {
        return (mCfgStructInfoCollection.InfoGet(structure).AttrLvlGet(lvl, out exceedLvl));
    }

    public int AstarGraphIdxGet(string unitTag)
    {
        // Graph index per movement type: land and infantry get 0, sea gets 1, and air and any
        // unknown tag get -1.
        if(unitTag == GameDefs.TAG_UNIT_AIR)
        {
            return -1;
        }
        else if(unitTag == GameDefs.TAG_UNIT_LAND || unitTag == GameDefs.TAG_UNIT_LAND_INFANTRY)
        {
            return 0;
        }
        else if(unitTag == GameDefs.TAG_UNIT_SEA)
        {
            return 1;
        }
        return -1;
    }

    public int AstarGraphMaskGet(string unitTag)
    {
        if(unitTag == GameDefs.TAG_UNIT_AIR)
        {
            // Air gets -1, which has all bits set; land yields 1 << 0 = 1 and sea yields 1 << 1 =
            // 2.
            return -1;
        }
        return 1 << AstarGraphIdxGet(unitTag);
    }

    public LayerMask SurfaceLayerMaskGet(string unitTag)
    {
        if(unitTag == GameDefs.TAG_UNIT_AIR)
        {
            // Air units may be over either terrain or sea, so the two masks are combined.
            return (mLayerTerrain | mLayerSea);
        }
        else if(unitTag == GameDefs.TAG_UNIT_LAND || unitTag == GameDefs.TAG_UNIT_LAND_INFANTRY)
        {
            return mLayerTerrain;
        }
        else if(unitTag == GameDefs.TAG_UNIT_SEA)
        {
            return mLayerSea;
        }

        // An unknown tag gets an empty mask.
        return 0;
    }

    #region static
    /// <summary>
    /// Maps units to sprite names; unlisted units get an empty string.
    /// </summary>
    public static string SpriteAvatarNameGet(UNITS unit)
    {
        switch (unit)
        {
            case UNITS.TANK_BIONIX:
                return "unit_bionix";
            case UNITS.TANK_LEOPARD:
                return "unit_leopard";
            case UNITS.ARTILLERY_PRIMAS:
                return "unit_primus";
            case UNITS.INFANTRY:
                return "unit_infantry";
            case UNITS.ROCKET_SOLDIER:
                return "unit_rbs70";
            case UNITS.SNIPER:
                return "unit_sniper";
            case UNITS.COMMANDO:
                return "unit_commando";
            case UNITS.AIR_APACHE:
                return "unit_apache";
            case UNITS.AIR_CHINOOK:
                return "unit_chinook";
            case UNITS.AIR_F15:
                return "unit_f15";
            case UNITS.AIR_F16:
                return "unit_f16";
            case UNITS.SEA_DIVERS:
                return "unit_rhib";
            case UNITS.SEA_FEARLESS:
                return "unit_patrol";
            case UNITS.SEA_VICTORY:
                return "unit_corvette";
            case UNITS.SEA_FRIGATE:
                return "unit_frigate";
            case UNITS.ARTILLERY_PEGASUS:
                return "unit_pegasus";
            case UNITS.TANK_TERREX:
                return "unit_terrex";
            case UNITS.ROCKET_ASTER:
                return "unit_ester30";
            case UNITS.ROCKET_SPYDER:
                return "unit_spyder";
            case UNITS.ROCKET_HIMARS:
                return "unit_himars";
            case UNITS.BUGGY:
                return "unit_spider";
            default:
                return string.Empty;
        }
    }

    public static string SpriteAvatarNameGet(STRUCTURES unit)
    {
        switch(unit)
        {
            case STRUCTURES.HQ:
                return "unit_bionix";
            case STRUCTURES.MACHINE_GUN:
                return "unit_machinegun";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Unlisted NPCs fall back to a generic name.
    /// </summary>
    public static string NPCNameGet(NPC npc)
    {
        switch (npc)
        {
            case NPC.ALLY_LONG_BOW:
                return "Major Long Bow";
            case NPC.ALLY_STRONG_ARM:
                return "Colonel Strong Arm";
            case NPC.ALLY_WIT:
                return "Brigadier General Decisive";
            case NPC.ALLY_CRYSTAL:
                return "Captain Crystal";
            case NPC.ALLY_SNIPER:
                return "Sergeant Silent Thunder";
            case NPC.ALLY_WILD_CAT:
                return "Lieutenant Wild Cat";
            case NPC.ENEMY_SNAKE:
                return "Lieutenant Snake";
            case NPC.ENEMY_FIERY:
                return "Captain Fiery";
            case NPC.ENEMY_RUSH:
                return "Major Rush";
            case NPC.ENEMY_HURRICANE:
                return "Colonel Hurricane";
            case NPC.ENEMY_TREMOR:
                return "Brigadier General Tremor";
            default:
                return "John Doe";
        }
    }

    /// <summary>
    /// Unlike the graph lookups, this also recognises the structure tag; anything else maps to
    /// NONE.
    /// </summary>
    public static UNIT_CATEGORY UnitCategoryGet(string unitTag)
    {
        if(unitTag == GameDefs.TAG_UNIT_LAND)
        {
            return UNIT_CATEGORY.VEHICLE;
        }
        else if(unitTag == GameDefs.TAG_UNIT_LAND_INFANTRY)
        {
            return UNIT_CATEGORY.INFANTRY;
        }
        else if(unitTag == GameDefs.TAG_UNIT_AIR)
        {
            return UNIT_CATEGORY.AIR;
        }
        else if(unitTag == GameDefs.TAG_STRUCTURE)
        {
            return UNIT_CATEGORY.STRUCTURE;
        }
        else if(unitTag == GameDefs.TAG_UNIT_SEA)
        {
            return UNIT_CATEGORY.SHIP;
        }

        return UNIT_CATEGORY.NONE;
    }
    #endregion
}
