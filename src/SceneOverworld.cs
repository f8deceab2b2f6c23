/*
 * Drives the overworld map. Island buttons under a container lead to scouting or attacking another
 * player's base, the campaign windows, the tutorial, the sandbox, or back home. Player stats, the
 * VP and XP bars and the scan price come from GlobalDataGame. A paid scan fetches a new opponent
 * list from NetworkMgrOB2 and spreads it over the player-base islands. Attacks first ask the
 * server whether the opponent is online, then store their layout in GlobalDataGame before changing
 * scene. mBtnIslandCur, mIsScout and mCfgMission carry choices across the click, callback and
 * scene-change steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneOverworld : MonoBehaviour
{
    // Map Components
    [SerializeField]
    private tk2dUIItem mBtnScan;
    [SerializeField]
    private tk2dUIItem mBtnDebug;
    [SerializeField]
    private tk2dTextMesh mLblScanCost;
    /// <summary>
    /// Replaced in GameInfoInit by scanCostVp times the player's level, e.g. 10 at level 3 gives
    /// 30.
    /// </summary>
    private int mScanVpCost = 10;
    [SerializeField]
    private tk2dUIItem mBtnBackToBase;
    [SerializeField]
    private PanelIslandInfo mPanelIslandInfo;
    [SerializeField]
    private Transform mBtnContainer;
    [SerializeField]
    private GameObject mBtnSandbox;


    [Space(10)]
    [SerializeField]
    private PanelPlayerInfo mPanelPlayerInfo;
    [SerializeField]
    private WndCampaign mWndCampaign;
    [SerializeField]
    private WndCampaignReplay mWndCampaignReplay;
    [SerializeField]
    private WndMsgBox mWndScanning;


    [Space(10)]
    [SerializeField]
    private HUDProgressBar mBarVp;
    [SerializeField]
    private HUDProgressBar mBarXp;

    [Space(10)]
    [SerializeField]
    private tk2dSprite mOverworldSprite;
    [SerializeField]
    private Shader mOverworldSpriteShader;
    [SerializeField]
    private Material mOverworldMat;

    /// <summary>
    /// Collected once in Awake, inactive children included; IslandInfoPopulate assigns opponents to
    /// them in this order.
    /// </summary>
    private BtnIslandInfo[] mBtnIslands;
    /// <summary>
    /// The last island clicked; the scout and attack flow reads its opponent info.
    /// </summary>
    private BtnIslandInfo mBtnIslandCur;

    /// <summary>
    /// Set by OnOpponentGetDone and polled by the OnScanning coroutine to know when the response
    /// has arrived.
    /// </summary>
    private bool mScanDone;

    /// <summary>
    /// Kept between LayoutRetrieve and the layout callback to choose the scout or offense scene.
    /// </summary>
    private bool mIsScout = true;

    private CfgMission mCfgMission;

    private void Awake()
    {
        SceneMgr.Instance.mOnTransitionOutDoneEvent += WndModal.ModalListClear;

        mBtnIslands = mBtnContainer.GetComponentsInChildren<BtnIslandInfo>(true);
        foreach(BtnIslandInfo item in mBtnIslands)
        {
            item.mOnClicked += OnBtnIslandClick;
        }
        

        mBtnScan.OnClick            += ScanMap;
        mBtnBackToBase.OnClick      += BackToBase;
              
        mPanelIslandInfo.OnBtnScout += OnBtnScout;
        mPanelIslandInfo.OnBtnAttack += OnBtnAtk;
                      
        mWndCampaign.mOnBtnClicked += OnWndCampaignBtnClicked;
        mWndCampaignReplay.mOnBtnClicked += OnWndCampaignReplayBtnClicked;

        GlobalDataGame.Instance.mOnVictoryPtsUpdate += OnVictoryPtsUpdate;
        // Toggling the replay window on and then off lets Unity run its Awake and OnEnable while
        // leaving it hidden, before Start reads its selectedMission.
        mWndCampaignReplay.gameObject.SetActive(true);
        mWndCampaignReplay.gameObject.SetActive(false);

    }

    private void GameInfoInit()
    {
        // Unsubscribes itself from the game-info loaded event; when called from Start with no
        // subscription, removal does nothing.
        NetworkMgrOB2.Instance.mOnGameInfoLoaded -= GameInfoInit;

        IslandInfoPopulate();

        GlobalDataGame inst = GlobalDataGame.Instance;
        PlayerInfo playerInfo = inst.playerInfoMine;

        mPanelPlayerInfo.rank               = PlayerInfo.RankGet(playerInfo.level);
        mPanelPlayerInfo.name               = playerInfo.name;
        mPanelPlayerInfo.level              = playerInfo.level;
        mPanelPlayerInfo.reputation         = playerInfo.rep;

        mBarVp.cap                          = UnitHQ.VpStoreCapGet(playerInfo.level);
        mBarVp.ValueSet(inst.victoryPts, false);

        // The XP bar spans only the current level, e.g. level thresholds of 100 and 250 give a cap
        // of 150, and the value is the experience gained since 100.
        mBarXp.cap                          = playerInfo.expLvlNext - playerInfo.expLvlCur;
        mBarXp.ValueSet(playerInfo.expFromLvlCur, playerInfo.expFromLvlCur, false);

        // Reset to -1 on entering the overworld; only LayoutCampaignRetrieve sets a mission id
        // here.
        inst.missionIdCur = -1;

        mScanVpCost = inst.scanCostVp * playerInfo.level;
        mLblScanCost.text = Util.StrNumberFormat(mScanVpCost);

        // Green when the player can afford a scan, red otherwise; OnVictoryPtsUpdate keeps this in
        // step as points change.
        mLblScanCost.color = (inst.victoryPts >= mScanVpCost) ? Color.green : Color.red;
    }

    private void OnDisable()
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        if(inst != null)
        {
            inst.mOnVictoryPtsUpdate -= OnVictoryPtsUpdate;
        }
    }

    private void Start()
    {
        GameInfoInit();
        IslandInfoPopulate();

        SceneMgr scnMgr = SceneMgr.Instance;
        scnMgr.overlayColor = Color.white;
        scnMgr.TransitionIn(SceneMgr.TRANSITION.FADE);

        AudioMgrOB2.Instance.Play(BGM.HERO, 1.0f);

        print("SEELCTED:" + mWndCampaignReplay.selectedMission);
        // The mission selected in the replay window decides which campaign config is loaded and
        // described in the campaign window.
        CfgMissionLoad(mWndCampaignReplay.selectedMission);
        mWndCampaign.MissionDescriptionSet(mWndCampaignReplay.selectedMission, mCfgMission.mRewardXp, mCfgMission.mRewardVp);
    
    }

    private void OnBtnScout()
    {
        StartCoroutine(OppOnlineEval(true));
    }

    private void OnBtnAtk()
    {
        StartCoroutine(OppOnlineEval(false));
    }


    /// <summary>
    /// Asks the server whether the chosen island's opponent is online and waits frame by frame for
    /// the callback, then loads the layout only if they are offline. The lambda writes the captured
    /// locals that the loop polls, so the coroutine keeps waiting until the callback fires.
    /// </summary>
    IEnumerator OppOnlineEval(bool isScout)
    {
        bool checkingDone = false;
        bool isOnline = false;

        Action<bool> isDone = (bool online) =>
        {
            isOnline = online;
            checkingDone = true;
        };

        NetworkMgrOB2.Instance.OpponentIsOnline(mBtnIslandCur.oppInfo.info.accountId, isDone);
        while (!checkingDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!isOnline)
        {
            LayoutRetrieve(isScout);
        }
        else
        {
            Notifier.Instance.Show("Opponent is online. Please try again later.", Color.red);
        }
    }

    private void LayoutRetrieve(bool isScout)
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        // Only player bases and campaign islands load an opponent layout, and an island holding
        // the default (empty) opponent is ignored.
        if (mBtnIslandCur.type == BtnIslandInfo.TYPE.BASE_PLAYER || 
            mBtnIslandCur.type == BtnIslandInfo.TYPE.CAMPAIGN )
        {
            if (mBtnIslandCur.oppInfo != default(PlayerGameInfo))
            {
                mIsScout = isScout;
                NetworkMgrOB2.Instance.OpponentLayoutInfoGet(mBtnIslandCur.oppInfo.info.accountId, OnLayoutLoadedOpponent);
                inst.playerInfoOpponentCur = mBtnIslandCur.oppInfo;
            }
        }
    }

    private void OnLayoutLoadedOpponent(string layoutCfg, string upgradeInfo)
    {
        print("PLAYER LOADED:" + layoutCfg);
        GlobalDataGame inst = GlobalDataGame.Instance;
        // An opponent with no saved layout (null) falls back to the default layout JSON.
        if (layoutCfg == null)
        {
            layoutCfg = inst.cfgDefaultLayoutJson;
        }

        inst.cfgOppLayoutJson = layoutCfg;
        inst.cfgOppUpgradeProgress = CfgUpgradeProgress.JsonDeserialize(upgradeInfo);
        // Cleared so campaign mission data from an earlier mission does not carry into this player
        // battle.
        inst.cfgMissionContent = null;
        inst.isVisiting = false;

        string nxtScene = (mIsScout) ? "SceneRTSGameScout" : "SceneRTSGameOffense";
        SceneMgr.Instance.SetNextScene(nxtScene, SceneMgr.TRANSITION.FADE);
        AudioMgrOB2.Instance.FadeOut(SceneMgr.Instance.transitionDuration);
    }

    public void LayoutCampaignRetrieve(int missionId)
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        // Campaign opponents are built locally with ACC_ID_NONE and the mission's NPC name, not
        // fetched from the server.
        PlayerGameInfo confOppInfo = new PlayerGameInfo(
                                new PlayerInfo(NetworkMgrOB2.ACC_ID_NONE, GlobalDataGame.NPCNameGet(mCfgMission.mOpponent), 1000, 2000),
                                1000);
        inst.playerInfoOpponentCur = confOppInfo;
        inst.cfgOppUpgradeProgress = mCfgMission.mUpgradeProgress;
        inst.cfgOppLayoutJson = mCfgMission.mDefenseLayoutJson;
        inst.cfgMissionContent = mCfgMission;
        inst.missionIdCur = missionId;

        SceneMgr.Instance.SetNextScene("SceneRTSGameOffense", SceneMgr.TRANSITION.FADE);
    }

    /// <summary>
    /// Loads Resources path "Game/Campaign/Mission" plus the id as a TextAsset and parses it, e.g.
    /// id 3 reads "Game/Campaign/Mission3"; callers read mCfgMission fields right after.
    /// </summary>
    private void CfgMissionLoad(int missionId)
    {
        TextAsset campaignLayout = (TextAsset)Resources.Load("Game/Campaign/Mission" + missionId);
        string layoutJson = campaignLayout.text;

        mCfgMission = CfgMission.JsonDeserialize(layoutJson);
    }


    /// <summary>
    /// Stores the clicked island first so the scout, attack and layout steps act on it, then
    /// branches on the island type.
    /// </summary>
    private void OnBtnIslandClick(BtnIslandInfo curBtn)
    {
        mBtnIslandCur = curBtn;
        switch (curBtn.type)
        {
            case BtnIslandInfo.TYPE.BASE_MY:
                BackToBase();
                break;
            case BtnIslandInfo.TYPE.BASE_PLAYER:

                PlayerGameInfo pGameInfo = mBtnIslandCur.oppInfo;
                // Islands that IslandInfoPopulate left without an opponent hold the default value
                // and open no panel.
                if (pGameInfo != default(PlayerGameInfo))
                {
                    GameObject panelGObj = mPanelIslandInfo.gameObject;
                    mPanelIslandInfo.gameObject.SetActive(true);
                    mPanelIslandInfo.PosSet(curBtn.transform.position);

                    PlayerGameInfo my = GlobalDataGame.Instance.playerGameInfoMine;
                    int reward_repu, reward_vp, reward_xp;
                    Rewards.AtkEvalReward(my, pGameInfo, out reward_repu, out reward_vp, out reward_xp);
                    mPanelIslandInfo.lblRewardRep = reward_repu;
                    mPanelIslandInfo.lblRewardVp = reward_vp;
                    mPanelIslandInfo.lblRewardXp = reward_xp;

                    if (panelGObj.activeSelf)
                    {
                        mPanelIslandInfo.TransitionIn();
                    }
                    else
                    {
                        mPanelIslandInfo.gameObject.SetActive(true);
                    }

                }
                break;
            case BtnIslandInfo.TYPE.CAMPAIGN:
                mWndCampaign.WndOpen();
                break;
            case BtnIslandInfo.TYPE.TUTORIAL:
                SceneMgr.Instance.SetNextScene("SceneRTSTutorialDefense", SceneMgr.TRANSITION.FADE);
                break;
            case BtnIslandInfo.TYPE.SANDBOX:
                    SceneMgr.Instance.SetNextScene("SceneRTSGameSandbox", SceneMgr.TRANSITION.FADE);
                break;
        }
    }

    /// <summary>
    /// Hands out the opponent list in order to BASE_PLAYER islands only, e.g. 3 opponents and 4
    /// such islands give the first three one each and the fourth the default value; a null list
    /// leaves every island unchanged.
    /// </summary>
    private void IslandInfoPopulate()
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        PlayerGameInfo[] pGameInfos = inst.playerInfoOpponents;
        if(pGameInfos == null)
        {
            return;
        }

        int pGameInfoIdx = 0;
        for (int i = 0; i < mBtnIslands.Length; i++)
        {
            BtnIslandInfo item = mBtnIslands[i];
            if (item.type == BtnIslandInfo.TYPE.BASE_PLAYER)
            {
                if (pGameInfoIdx < pGameInfos.Length)
                {
                    item.oppInfo = pGameInfos[pGameInfoIdx];
                    ++pGameInfoIdx;
                }
                else
                {
                    item.oppInfo = default(PlayerGameInfo);
                }
            }
        }
    }

    /// <summary>
    /// The cost is checked here but only deducted in OnOpponentGetDone, once the server answers the
    /// request for 4 opponents.
    /// </summary>
    private void ScanMap()
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        int curVictoryPts = inst.victoryPts;
        if (curVictoryPts >= mScanVpCost)
        {
            mScanDone = false;
            NetworkMgrOB2.Instance.OpponentListGet(4, OnOpponentGetDone);
            mWndScanning.WndOpen();
            StartCoroutine(OnScanning());
        }
        else
        {
            Notifier.Instance.Show("Not enough Victory Points!", Color.red);
        }
    }

    private void OnVictoryPtsUpdate(int curVp)
    {
        mLblScanCost.color = (curVp >= mScanVpCost) ? Color.green : Color.red;
        mBarVp.ValueSet(curVp, true);
    }

    private void BackToBase()
    {
        SceneMgr.Instance.SetNextScene("SceneRTSGameDefense", SceneMgr.TRANSITION.FADE);
    }

    /// <summary>
    /// Keeps the scanning window open until OnOpponentGetDone sets mScanDone, then for at least
    /// another 1.5 seconds before closing it.
    /// </summary>
    IEnumerator OnScanning()
    {
        while(!mScanDone)
        {
            yield return new WaitForEndOfFrame();
        }

        //Debug: 1500ms Slow down
        float elapsedTime = 0.0f;
        while(elapsedTime < 1.5f)
        {
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        mWndScanning.WndClose();
    }

    private void OnOpponentGetDone(PlayerGameInfo[] opponents)
    {
        GlobalDataGame inst = GlobalDataGame.Instance;
        inst.playerInfoOpponents = opponents;
        // The price is subtracted only when the response arrives, and the islands are refilled
        // before the flag lets the scanning window close.
        inst.MyVictoryPtsUpdate(-mScanVpCost);
        IslandInfoPopulate();
        mScanDone = true;
    }

    /// <summary>
    /// PLAY starts the mission chosen in the replay window, while REPLAY opens that window.
    /// </summary>
    private void OnWndCampaignBtnClicked(WndCampaign.BTN curBtn)
    {
        switch(curBtn)
        {
            case WndCampaign.BTN.PLAY:
                LayoutCampaignRetrieve(mWndCampaignReplay.selectedMission);
                break;
            case WndCampaign.BTN.REPLAY:
                mWndCampaignReplay.WndOpen();
                break;
        }
    }

    /// <summary>
    /// Both closing buttons reload the selected mission's config and refresh the campaign window's
    /// description and rewards, so PLAY uses the latest choice.
    /// </summary>
    private void OnWndCampaignReplayBtnClicked(WndCampaignReplay.BTN curBtn)
    {
        switch(curBtn)
        {
            case WndCampaignReplay.BTN.DONE:
            case WndCampaignReplay.BTN.CLOSE:
                CfgMissionLoad(mWndCampaignReplay.selectedMission);
                mWndCampaign.MissionDescriptionSet(mWndCampaignReplay.selectedMission, mCfgMission.mRewardXp, mCfgMission.mRewardVp);
                break;
        }
       
    }
    
}
