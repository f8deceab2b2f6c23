/*
 * Runs an RTS scene's per-frame input and drag-and-drop placement, and adapts it for the scene
 * where the player arranges their defense. SceneRtsGameBase finds its camera, unit facade,
 * previewer and borders in Awake, starts a pathfinding graph scan in Start, and only when that
 * scan finishes calls OnStart, fades the scene in and plays music. Each Update reads the input
 * context, moves a placement preview through DRAG_BEGIN, DRAG and DROP, and passes input on to
 * units and camera unless a HUD press or modal window blocked it. SceneRtsGameDefense fills the
 * hooks, wires HUD, window and global-data events, loads the saved layout and counts, and after
 * every placement, store or upgrade refreshes counters and sends the changed configuration to the
 * network manager.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Abstract scene driver: subclasses supply the startup, per-frame and preview-selection hooks, and
/// the base calls them at fixed points in Awake, the scan callback and Update.
/// </summary>
public abstract class SceneRtsGameBase : MonoBehaviour {
    [SerializeField]
    private BGM mBgm;
    public RtsUnitFacade rtsUnitFacade {
        get { return mRtsUnitFacade; }
    }
    /// <summary>
    /// Created in Awake; its curContext, set by Evaluate, is what both switches in Update branch
    /// on.
    /// </summary>
    protected InputContext<RTSInputContext> mInputContext;
    protected RtsUnitFacade mRtsUnitFacade;
    protected RtsCamera mCam;
    protected BlackBorders mBlackBorders;
    RtsUnitPreview mUnitPreviewer;

    void Awake() {
        // A mobile input context is always used here, whatever the platform.
        mInputContext = new InputContextMobile();

        // GetComponentInChildren searches this object and its children, so these components must
        // sit on or under the scene object.
        mCam = GetComponentInChildren<RtsCamera>();
        mRtsUnitFacade = GetComponentInChildren<RtsUnitFacade>();
        mUnitPreviewer = GetComponentInChildren<RtsUnitPreview>();
        mBlackBorders = GetComponentInChildren<BlackBorders>();
        // Called last so a subclass's OnAwake can already use the camera, facade, previewer and
        // borders.
        OnAwake();
    }

    void Start() {
        // The handler is attached before Scan is called so it is in place when the scan's
        // post-scan event fires.
        AstarPath.OnPostScan += OnAstarGraphScanDone;
        AstarPath.active.Scan();
        // The intro zoom-out starts at once and runs alongside the scan; OnCamZoomOutDone is the
        // hook called when it ends.
        mCam.IntroZoomOut(OnCamZoomOutDone);
    }

    void Update() {
        // Evaluated first so every check below sees this frame's context.
        mInputContext.Evaluate();

        switch (mInputContext.curContext) {
        case RTSInputContext.IDLE:
            // The only place that turns pumping back on, so after a HUD press or modal clears it,
            // units and camera stay unfed until the context returns to IDLE.
            mPumpInputToGame = true;
            break;
        case RTSInputContext.DRAG_BEGIN:
            // Both selections are read; a selected unit wins, and the structure is used only when
            // no unit is selected.
            UNITS unit = OnUnitPreviewSelected();
            STRUCTURES structure = OnStructurePreviewSelected();
            if (unit != UNITS.NONE) {
                // For these two unit types no preview is set and the current selection is left
                // untouched.
                bool isUnitDefenseDisabled = unit == UNITS.AIR_F15 || unit == UNITS.AIR_F16;
                if (isUnitDefenseDisabled == false) {
                    mUnitPreviewer.UnitSet(unit, mInputContext.scrnPosCur);
                    mRtsUnitFacade.ClearSelectedUnits();
                }   
            } else if (structure != STRUCTURES.NONE) {
                print("STRUCT PREVIEW:" + structure);
                mUnitPreviewer.StructureSet(structure, mInputContext.scrnPosCur);
                mRtsUnitFacade.ClearSelectedUnits();
            }
            break;
        case RTSInputContext.DRAG:
            // previewShow is polled every DRAG frame; when it is false the preview is hidden, and
            // a drop while hidden fails the show test below, so nothing is placed.
            if (previewShow) {
                mUnitPreviewer.show = true;
                mUnitPreviewer.UnitPosSet(mInputContext.scrnPosCur);
                // The hook can only clear validity here; a true result leaves whatever value the
                // previewer already holds.
                if (mUnitPreviewer.previewUnit != null) {
                    bool valid = OnUnitPreviewDragged(mUnitPreviewer.previewUnit);
                    if (valid == false) {
                        previewValid = false;
                    }
                }
            } else {
                mUnitPreviewer.show = false;
            }
            break;
        case RTSInputContext.DROP:
            // Placement needs the preview both visible and valid.
            if (mUnitPreviewer.show && mUnitPreviewer.isValid) {
                // Faction and selections are read again at drop time instead of being kept from
                // DRAG_BEGIN.
                FACTION faction = OnFactionPreviewEval();
                UNITS selectedUnit = OnUnitPreviewSelected();
                STRUCTURES selectedStruct = OnStructurePreviewSelected();
                if (selectedUnit != UNITS.NONE) {
                    // The new unit is built at the player's current upgrade level for that type.
                    int enabledUnitLvl = UnitUpgradeLvlGet(selectedUnit);
                    UnitBase unitCreated = mRtsUnitFacade.UnitCreate(selectedUnit, enabledUnitLvl, faction, mUnitPreviewer.previewUnit.position);
                    OnUnitPreviewCreated(unitCreated);
                    
                } else if (selectedStruct != STRUCTURES.NONE) {
                    int upgradedStructureLvl = StructureUpgradeLvlGet(selectedStruct);
                    // Structures also take the preview's rotation, passed as Euler angles.
                    UnitStructure structureCreated = mRtsUnitFacade.StructureCreate(selectedStruct, upgradedStructureLvl, mUnitPreviewer.previewUnit.position, mUnitPreviewer.previewUnit.rotation.eulerAngles);
                    OnStructurePreviewCreated(structureCreated);
                }
            }
            // Done runs on every DROP, whether or not anything was created.
            mUnitPreviewer.Done();
            break;
        case RTSInputContext.CAM_ZOOM:
        // Any camera gesture cancels an active preview.
        case RTSInputContext.CAM_PAN:
        case RTSInputContext.ROTATE:
            mUnitPreviewer.Done();
            break;
        }

        // if wnds override poll inputs, we need to stop polls to units etc
        // or they all get cursor hover and start moving, even if the only thing they'll be doing
        // is hover motions when on top of a cursor hover - ex: commanders
        if (WndModal.isModalUp) {
            mPumpInputToGame = false;
        }

        if (mPumpInputToGame) {
            // Input goes to the facade's offense or defense handler, then to the camera, all with
            // the same context.
            if (mRtsUnitFacade.isPlayerOffense) {
                mRtsUnitFacade.InputContextProcessOffense(mInputContext);
            } else {
                mRtsUnitFacade.InputContextProcessDefense(mInputContext);
            }
            mCam.InputContextProcess(mInputContext);
        }

        // OnUpdate runs every frame, even when pumping is blocked.
        OnUpdate();

        // Runs after the hook; only panning and rotating close the global tooltip, zooming leaves
        // it.
        switch (mInputContext.curContext) {
        case RTSInputContext.CAM_PAN:
        case RTSInputContext.ROTATE:
            ToolTipGlobal.Instance.Dismiss();
            break;
        }
    }

    /// <summary>
    /// Removes itself first so a later scan does not run setup again; OnStart runs before the fade
    /// so the scene is filled in before it becomes visible.
    /// </summary>
    private void OnAstarGraphScanDone(AstarPath curAstar) {
        AstarPath.OnPostScan -= OnAstarGraphScanDone;
        OnStart();

        SceneMgr mgr = SceneMgr.Instance;

        // The fade-in starts from a white overlay.
        mgr.overlayColor = Color.white;
        mgr.TransitionIn(SceneMgr.TRANSITION.FADE);

        AudioMgrOB2.Instance.Play(mBgm, 2f);
    }

    protected abstract void OnAwake();
    protected abstract void OnStart();
    protected abstract void OnUpdate();
    protected abstract FACTION OnFactionPreviewEval();

    public abstract bool previewShow { get; }
    public abstract UNITS OnUnitPreviewSelected();
    public abstract STRUCTURES OnStructurePreviewSelected();

    /// <summary>
    /// Coroutine that turns the camera toward a target while zooming. For zoomAmount -6 and
    /// duration 2, zoomVel is -3 and moveVel 3; it repeats each frame, calling onZoom when given,
    /// until the summed smoothDeltaTime reaches duration. With duration 0 the loop body never runs.
    /// </summary>
    protected IEnumerator LookAtZoom(Vector3 target, float zoomAmount, float duration, Action onZoom = null) {
        float elapsedTime = 0;
        float zoomVel = zoomAmount / duration;
        float moveVel = Mathf.Abs(zoomVel);
        while (elapsedTime < duration) {
            mCam.LookAtLerp(target, moveVel);
            mCam.ZoomVel(zoomVel);
            elapsedTime += Time.smoothDeltaTime;
            if (onZoom != null) {
                onZoom();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Passes straight through to the previewer's validity flag, which DROP checks.
    /// </summary>
    protected bool previewValid {
        set { mUnitPreviewer.isValid = value; }
        get { return mUnitPreviewer.isValid; }
    }
    

    protected virtual void OnUnitPreviewCreated(UnitBase curUnit) { }
    /// <summary>
    /// Default lets a preview go anywhere; subclasses return false to mark a spot invalid.
    /// </summary>
    protected virtual bool OnUnitPreviewDragged(Transform preview) { return true; }
    protected virtual void OnStructurePreviewCreated(UnitStructure structure) { }

    protected virtual void OnCamZoomOutDone() { }



    /// <summary>
    /// Reads the level from the global upgrade progress; virtual so a scene can use other levels.
    /// </summary>
    protected virtual int UnitUpgradeLvlGet(UNITS unit) {
        CfgUpgradeProgress upgradeCfg = GlobalDataGame.Instance.cfgMyUpgradeProgress;
        return upgradeCfg.UpgradeLvlCurGet(unit);
    }
    protected virtual int StructureUpgradeLvlGet(STRUCTURES structure) {
        CfgUpgradeProgress upgradeCfg = GlobalDataGame.Instance.cfgMyUpgradeProgress;
        return upgradeCfg.UpgradeLvlCurGet(structure);
    }

    /// <summary>
    /// Starts true; cleared while a modal is up and by subclasses, restored only on IDLE.
    /// </summary>
    protected bool mPumpInputToGame = true;
}





/// <summary>
/// Defense-layout scene: the player places units and structures outside the drop zone, and the
/// layout, deploy counts, upgrades and victory points are kept in global data and sent to the
/// network manager.
/// </summary>
public class SceneRtsGameDefense : SceneRtsGameBase {
    [SerializeField]
    RtsStateDefense mStateDefense = new RtsStateDefense();

    /// <summary>
    /// Two training windows, one for the offense roster and one for the defense roster.
    /// </summary>
    [SerializeField]
    WndUnitTraining mWndUnitTrainingOff;
    [SerializeField]
    WndUnitTraining mWndUnitTrainingDef;
    
    [SerializeField]
    WndUnitUpgrade mWndUnitUpgrade;

    [SerializeField]
    WndDefenseLog mWndDefLog;

    [SerializeField]
    WndLeaderboard mWndLeaderboard;

    [SerializeField]
    WndSettings mWndSettings;

    [SerializeField]
    GameObject mUnitAvatarSetup; //temp UI element

    [Space(10)]
    [SerializeField]
    BtnResourceTimeSpan mBtnRescHQVp;

    [SerializeField]
    PanelUnitInfo mUnitPanelInfo;

    public Transform mWndContainer;

    /// <summary>
    /// Deploy configs stay null until GameInfoInit copies them from global data.
    /// </summary>
    CfgDefenseLayoutSetup mLayoutCfg;
    CfgUnitDeployInfo mCfgDeployDefense;
    CfgUnitDeployInfo mCfgDeployOffense;

    DropZoneBound mDropZone;
    RtsHudDefense mHud;

    /// <summary>
    /// The structure helper shares the defense config with the defense unit helper.
    /// </summary>
    UnitDeployHelper mDeployUnitDef = new UnitDeployHelper();
    UnitDeployHelper mDeployUnitOff = new UnitDeployHelper();
    StructureDeployHelper mDeployStruct = new StructureDeployHelper();

    /// <summary>
    /// Hides the preview while the cursor is over the HUD unit panel, so dragging back onto the
    /// panel cancels a placement.
    /// </summary>
    public override bool previewShow {
        get { return !mHud.IsCursorOnPanelUnits(); }
    }

    protected override void OnAwake() {
        // events
        mRtsUnitFacade.OnUnitDefenseDragEval += OnUnitDragEval;

        mLayoutCfg = GetComponent<CfgDefenseLayoutSetup>();
        mLayoutCfg.mOnLayoutSavePre += OnLayoutDefenseSave;

        //local components
        mDropZone = FindObjectOfType<DropZoneBound>();

        mHud = GetComponent<RtsHudDefense>();
        // Pressing any HUD item stops input reaching units and camera until the context is IDLE
        // again.
        mHud.mOnAnyHUDItmDown += OnHudAnyItmDown;
        mHud.OnBtnOverworldClicked += OnHudBtnOverworld;
        mHud.OnBtnTrainingClickedOff += OnHudBtnTrainingOff;
        mHud.OnBtnTrainingClickedDef += OnHudBtnTrainingDef;
        mHud.OnBtnUpgradingClicked += OnHudBtnUpgrading;
        mHud.OnBtnUpgradeReset += OnHudBtnUpgradeReset;
        // Dismiss buttons call the deploy helpers directly, with no scene handler in between.
        mHud.OnBtnUnitDeployDismiss += mDeployUnitDef.DeployableDismiss;
        mHud.OnBtnStructureDeployDismiss += mDeployStruct.DeployableDismiss;
        mHud.OnBtnDefenseLog += OnHudBtnDefenseLog;
        mHud.OnBtnLeaderboard += OnHudBtnLeaderboard;
        mHud.OnBtnSettings += OnHudBtnSettings;

        mBtnRescHQVp.mOnCollect += OnResourceVpCollect;

        //units to upgrade, passed to upgrader wnd
        mWndUnitUpgrade.Init();
        // Windows are set up before their events are wired; OnDisable calls UnInit on the same
        // three.
        mWndUnitTrainingOff.Init();
        mWndUnitTrainingDef.Init();

        mWndUnitUpgrade.OnBtnUpgradeUnit += OnUnitUpgrade;
        mWndUnitUpgrade.OnBtnUpgradeStruct += OnStructUpgrade;

        GlobalDataGame gDataGame = GlobalDataGame.Instance;
        // Every subscription on global data here is removed in OnDisable; the two deploy-update
        // events each have two handlers, the window's count setter and the scene's own saver.
        gDataGame.mOnExpLevelUp += OnPlayerLevelUp;
        gDataGame.mOnExpUpdate += OnPlayerExpUpdate;
        gDataGame.mOnVictoryPtsUpdate += OnVictoryPtsUpdate;
        gDataGame.OnUnitDeployUpdOff += mWndUnitTrainingOff.UnitCountSet;
        gDataGame.OnUnitDeployUpdOff += OnUnitDeployableCountUpdateOff;
        gDataGame.OnUnitDeployUpdDef += mWndUnitTrainingDef.UnitCountSet;
        gDataGame.OnUnitDeployUpdDef += OnUnitDeployableCountUpdateDef;
        gDataGame.OnStructureDeployUpdDef += OnStructureDeployUpdDef;
    }

    /// <summary>
    /// One-time load of stored player state into the scene: HQ level, layout, deploy configs,
    /// recount, then all HUD bars, counts and window labels.
    /// </summary>
    private void GameInfoInit() {
        NetworkMgrOB2.Instance.mOnGameInfoLoaded -= GameInfoInit; //once game info's been loaded we dont ever need to init again, just update as needed

        GlobalDataGame gDataGame = GlobalDataGame.Instance;
        PlayerInfo plyrInfo = gDataGame.playerInfoMine;
        CfgUpgradeProgress upgradeCfg = gDataGame.cfgMyUpgradeProgress;
        
        //units for upgrade have to be init first before loading stored upgrades for those units
        HQLevelEval();

        string cfgLayoutJson = gDataGame.cfgMyLayoutJson;
        // With no stored layout the load is skipped and the scene keeps its current units.
        if (cfgLayoutJson != null) {
            mLayoutCfg.LayoutLoad(cfgLayoutJson, upgradeCfg);
        }

        //DEFENSE CFG
        mCfgDeployDefense = gDataGame.cfgMyUnitDeployInfoDefense;
        mCfgDeployOffense = gDataGame.cfgMyUnitDeployInfoOffense;

        //helpers
        mDeployUnitOff.cfgDeployInfo = mCfgDeployOffense;
        mDeployUnitDef.cfgDeployInfo = mCfgDeployDefense;
        mDeployStruct.cfgDeployInfo = mCfgDeployDefense;

        //spawn layout is deployed into CFG as its planted, we "recount" in a fashion that
        //'rectifies' the difference betwee stored deployed cfg and deployable(using limit, but not caring about space cost)
        foreach (UnitBase unit in mRtsUnitFacade.unitsAll) {
            // Each placed unit or structure adds one to its type's deployed count.
            mDeployUnitDef.DeployedUpdate(unit.unitType, 1);
        }
        foreach (UnitStructure structure in mRtsUnitFacade.structuresAll) {
            mDeployStruct.DeployedUpdate(structure.type, 1);
        }

        // Walks every UNITS value, then every STRUCTURES value.
        for (int idx = 0; idx < (int)UNITS.MAX; ++idx) {
            // Casting each index treats the enum values as running from 0 to MAX-1; the HUD shows
            // what is still deployable, the windows show the stored config counts.
            UNITS unit = (UNITS)idx;
            mHud.UnitPanelCountSet(unit, mDeployUnitDef.DeployableGet(unit));
            mWndUnitTrainingOff.UnitCountSet(unit, mCfgDeployOffense.UnitCountGet(unit));
            mWndUnitTrainingDef.UnitCountSet(unit, mCfgDeployDefense.UnitCountGet(unit));
        }
        for (int idx = 0; idx < (int)STRUCTURES.MAX; ++idx) {
            STRUCTURES struc = (STRUCTURES)idx;
            mHud.StructurePanelCountSet(struc, mDeployStruct.DeployableGet(struc));
            mWndUnitTrainingDef.StructureCountSet(struc, mCfgDeployDefense.StructureCountGet(struc));
        }

        mHud.playerInfo = gDataGame.playerInfoMine;

        // With no HQ the camera is not moved and the collect button is not initialized.
        UnitHQ defBase = mRtsUnitFacade.structureHQ;
        if (defBase != null) {
            mCam.LookAt(defBase.position);
            //wallet
            mBtnRescHQVp.Init( 
                gDataGame.dateCollectedResourceVP,
                defBase.transform,
                UnitHQ.VpGenerateRateGet(plyrInfo.level),
                UnitHQ.VpGenerateCapGet(plyrInfo.level)
                );
        }

        mDropZone.lineColor = Color.red;

        // Below max level the cap is the width of the current level, e.g. expLvlCur 100 and
        // expLvlNext 250 give 150; at max level it is expLvlCur itself.
        if (plyrInfo.level < PlayerInfo.levelMax) {
            mHud.barXp.cap = plyrInfo.expLvlNext - plyrInfo.expLvlCur;
        } else {
            mHud.barXp.cap = plyrInfo.expLvlCur;
        }
        // The bar is filled with experience earned inside the current level; the last argument is
        // false here and true in the update handlers.
        mHud.barXp.ValueSet(plyrInfo.expFromLvlCur, plyrInfo.expFromLvlCur, false); 

        // Victory point storage cap grows with player level.
        mHud.barVp.cap = UnitHQ.VpStoreCapGet(plyrInfo.level);
        mHud.barVp.ValueSet(gDataGame.victoryPts, false);

        mWndUnitUpgrade.CostRefresh();

        mWndUnitTrainingOff.CostRefresh();
        mWndUnitTrainingDef.CostRefresh();

        // capacity set - needs to be done on network rdy cfg since we use space limits on deployables
        mWndUnitTrainingOff.LblCapacitySet(mCfgDeployOffense.spaceCur, mCfgDeployOffense.spaceCapacity);
        mWndUnitTrainingDef.LblCapacitySet(mCfgDeployDefense.spaceCur, mCfgDeployDefense.spaceCapacity);

        // Lock state is evaluated with false here and with true on level-up.
        mWndUnitTrainingOff.UnitAllLockEval(plyrInfo, false);
        mWndUnitTrainingDef.UnitAllLockEval(plyrInfo, false);
        mWndUnitUpgrade.UnitAllLockEval(plyrInfo, false);
    }

    void OnDisable() { //on teardown when scene teardown from SceneMgr its important to remove events so it doesnt refresh wnd when its been torn down
        GlobalDataGame gDataGame = GlobalDataGame.Instance;
        // Global data may already be gone during scene teardown, so unsubscribing is skipped then.
        if (gDataGame != null) {
            gDataGame.mOnExpLevelUp -= OnPlayerLevelUp;
            gDataGame.mOnExpUpdate -= OnPlayerExpUpdate;
            gDataGame.mOnVictoryPtsUpdate -= OnVictoryPtsUpdate;
            gDataGame.OnUnitDeployUpdOff -= mWndUnitTrainingOff.UnitCountSet;
            gDataGame.OnUnitDeployUpdOff -= OnUnitDeployableCountUpdateOff;
            gDataGame.OnUnitDeployUpdDef -= mWndUnitTrainingDef.UnitCountSet;
            gDataGame.OnUnitDeployUpdDef -= OnUnitDeployableCountUpdateDef;
            gDataGame.OnStructureDeployUpdDef -= OnStructureDeployUpdDef;
        }

        mWndUnitUpgrade.UnInit();
        mWndUnitTrainingOff.UnInit();
        mWndUnitTrainingDef.UnInit();
    }

    /// <summary>
    /// Runs from the scan callback. The offense window wires add and remove, the defense window
    /// wires unit and structure add, and all four info events go to the defense state.
    /// </summary>
    protected override void OnStart() {
        //wnd event ws training - deployables
        mWndUnitTrainingOff.mOnUnitAdd += mDeployUnitOff.DeployableAdd;
        mWndUnitTrainingOff.mOnUnitRemove += mDeployUnitOff.DeployableDismiss;
        mWndUnitTrainingOff.mOnUnitInfo += mStateDefense.UnitInfoShow;
        mWndUnitTrainingOff.mOnStructInfo += mStateDefense.StructureInfoShow;

        mWndUnitTrainingDef.mOnUnitAdd += mDeployUnitDef.DeployableAdd;
        mWndUnitTrainingDef.mOnUnitInfo += mStateDefense.UnitInfoShow;
        mWndUnitTrainingDef.mOnStructAdd += mDeployStruct.DeployableAdd;
        mWndUnitTrainingDef.mOnStructInfo += mStateDefense.StructureInfoShow;

        // hud big bang
        mStateDefense.Init(mRtsUnitFacade);
        mStateDefense.mOnUnitStore += OnUnitStore;
        mStateDefense.mOnStructureStore += OnStructureStore;
        mStateDefense.mOnStructureSelected += OnStructureSelected;

        //pump game info
        GameInfoInit();

        // Hides this object for the rest of the scene.
        mUnitAvatarSetup.SetActive(false);
    }

    protected override void OnUpdate() {
        // The defense state gets input every frame, even when the base has stopped pumping it.
        mStateDefense.OnInputProcess(mInputContext);

        switch(mInputContext.curContext) {
        case RTSInputContext.DROP:
            // Runs after the base has placed anything on DROP, then resets the unit panel.
            mHud.UnitPanelReset();
            break;
        }
    }

    protected override FACTION OnFactionPreviewEval() {
        // Every unit placed in this scene belongs to the defense faction.
        return FACTION.DEFENSE;
    }

    public override UNITS OnUnitPreviewSelected() {
        return mHud.unitSelected;
    }

    /// <summary>
    /// A placement raises the deployed count by one, refreshes the HUD count and saves the whole
    /// layout.
    /// </summary>
    protected override void OnUnitPreviewCreated(UnitBase curUnit) {
        UnitDeployedCountUpdate(curUnit.unitType, 1);

        LayoutSave();
    }
    protected override void OnStructurePreviewCreated(UnitStructure structure) {
        StructureDeployedCountUpdate(structure.type, 1);
        LayoutSave();
    }

    protected override bool OnUnitPreviewDragged(Transform preview) {
        // Valid only outside the drop zone, the inverse of IsWithinZone.
        return !mDropZone.IsWithinZone(preview);
    }

    public override STRUCTURES OnStructurePreviewSelected() {
        return mHud.structureSelected;
    }

    private bool OnUnitDragEval(Vector3 unitPos) {
        return !mDropZone.IsWithinZone(unitPos);
    }

    /// <summary>
    /// Called with +1 on placement and -1 when a unit is stored; the HUD then shows the helper's
    /// deployable count.
    /// </summary>
    private void UnitDeployedCountUpdate(UNITS unitType, int count) {
        mDeployUnitDef.DeployedUpdate(unitType, count);
        mHud.UnitPanelCountSet(unitType, mDeployUnitDef.DeployableGet(unitType));
    }
    private void StructureDeployedCountUpdate(STRUCTURES structure, int count) {
        mDeployStruct.DeployedUpdate(structure, count);
        mHud.StructurePanelCountSet(structure, mDeployStruct.DeployableGet(structure));
    }

    private void OnStructureStore(UnitStructure structure) {
        // Storing a structure is the reverse of placing one: count down by one, then save the
        // layout.
        StructureDeployedCountUpdate(structure.type, -1);
        LayoutSave();
    }
    private void OnStructureSelected(UnitStructure structure) {
        // Only the HQ has a case; other structure types do nothing here.
        switch (structure.type) {
        case STRUCTURES.HQ:
            mStateDefense.PanelInfoHqSetup(mBtnRescHQVp.transform, -0.35f);
            break;
        }
    }

    private void OnUnitStore(UnitBase unit) {
        UnitDeployedCountUpdate(unit.unitType, -1);
        LayoutSave();
    }

    /// <summary>
    /// The window's own count is set by a separate subscriber; this refreshes the capacity label
    /// and sends the serialized offense config.
    /// </summary>
    private void OnUnitDeployableCountUpdateOff(UNITS curUnit, int count) {
        mWndUnitTrainingOff.LblCapacitySet(mCfgDeployOffense.spaceCur, mCfgDeployOffense.spaceCapacity);

        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UnitDeployInfoSetOffense(mCfgDeployOffense.JsonSerialize());
    }
    /// <summary>
    /// Same as the offense handler, and also refreshes the HUD panel count from the defense helper.
    /// </summary>
    private void OnUnitDeployableCountUpdateDef(UNITS curUnit, int count) {
        mWndUnitTrainingDef.LblCapacitySet(mCfgDeployDefense.spaceCur, mCfgDeployDefense.spaceCapacity);

        mHud.UnitPanelCountSet(curUnit, mDeployUnitDef.DeployableGet(curUnit));
        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UnitDeployInfoSetDefense(mCfgDeployDefense.JsonSerialize());
    }
    /// <summary>
    /// Structures share the defense config, so the defense capacity label and defense save are
    /// used.
    /// </summary>
    private void OnStructureDeployUpdDef(STRUCTURES curStructure, int count) {
        mWndUnitTrainingDef.LblCapacitySet(mCfgDeployDefense.spaceCur, mCfgDeployDefense.spaceCapacity);

        mHud.StructurePanelCountSet(curStructure, mDeployStruct.DeployableGet(curStructure));
        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UnitDeployInfoSetDefense(mCfgDeployDefense.JsonSerialize());
    }

    void OnHudAnyItmDown() {
        mPumpInputToGame = false;
    }
    void OnHudBtnOverworld() {
        // The layout is saved before the scene change is requested.
        LayoutSave();
        SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
    }
    /// <summary>
    /// Resets upgrade progress, sends it, then refreshes costs in all three windows because costs
    /// depend on upgrade levels.
    /// </summary>
    void OnHudBtnUpgradeReset() {
        GlobalDataGame gDataGame = GlobalDataGame.Instance;

        gDataGame.MyUpgradeProgressReset();

        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UpgradeInfoSave(gDataGame.cfgMyUpgradeProgress.JsonSerialize());

        mWndUnitUpgrade.CostRefresh();
        mWndUnitTrainingOff.CostRefresh();
        mWndUnitTrainingDef.CostRefresh();
    }
    void OnHudBtnUpgrading() {
        mWndUnitUpgrade.WndOpen();
    }
    void OnHudBtnTrainingOff() {
        mWndUnitTrainingOff.WndOpen();
    }
    void OnHudBtnTrainingDef() {
        mWndUnitTrainingDef.WndOpen();
    }
    void OnHudBtnDefenseLog() {
        mWndDefLog.WndOpen();
    }
    void OnHudBtnLeaderboard() {
        mWndLeaderboard.WndOpen();
    }
    void OnHudBtnSettings() {
        mWndSettings.WndOpen();
    }

    /// <summary>
    /// The same JSON is cached in global data and sent to the network, so a reload in this session
    /// matches what was saved.
    /// </summary>
    void LayoutSave() {
        string json = mLayoutCfg.CfgDefenseGetJson();

        GlobalDataGame gDataGame = GlobalDataGame.Instance;
        gDataGame.cfgMyLayoutJson = json;

        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.DefenseLayoutSave(json);
    }

    void OnResourceVpCollect(int resource) {
        GlobalDataGame myData = GlobalDataGame.Instance;

        // The collect time is stored as the current UTC date, both locally and on the network,
        // after the points are added.
        string date = DateTimeElapsed.DateUtcNowGet();
        myData.dateCollectedResourceVP = date;

        myData.MyVictoryPtsUpdate(resource);

        //save date in cfg on players
        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.VictoryPtsCollectedDateSet(date);
    }
    void OnVictoryPtsUpdate(int curVp) {
        // Animated bar update, unlike the plain set in GameInfoInit.
        mHud.barVp.ValueSet(curVp, true);
    }
    /// <summary>
    /// Spends the next level's upgrade cost in victory points, raises the stored level by one,
    /// saves progress and shows a notice; for example level 2 becomes 3.
    /// </summary>
    void OnUnitUpgrade(UNITS unit) {
        GlobalDataGame gData = GlobalDataGame.Instance;
        bool hasNxtLvl;
        UnitAttr cfgAttrNxt = gData.MyUnitAttrNxt(unit, out hasNxtLvl);

        int vpChg = cfgAttrNxt.mUpgradeCost;
        gData.MyVictoryPtsUpdate(-vpChg);

        CfgUpgradeProgress cfgUpgrade = gData.cfgMyUpgradeProgress;
        int upgradeLvl = cfgUpgrade.UpgradeLvlCurGet(unit);
        int upgradeLvlNxt = upgradeLvl + 1;
        gData.MyUpgradeProgressUpdate(unit, upgradeLvlNxt);

        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UpgradeInfoSave(cfgUpgrade.JsonSerialize());

        string unitName = gData.UnitInfoGet(unit).mName;
        LblNotifyUpgradeSet(unitName, upgradeLvlNxt);
    }

    /// <summary>
    /// Same flow as OnUnitUpgrade, using the structure's attributes and name.
    /// </summary>
    void OnStructUpgrade(STRUCTURES curStruct) {
        GlobalDataGame gData = GlobalDataGame.Instance;
        bool hasNxtLvl;
        UnitAttr cfgAttrNxt = gData.MyStructureAttrNxt(curStruct, out hasNxtLvl);

        int vpChg = cfgAttrNxt.mUpgradeCost;
        gData.MyVictoryPtsUpdate(-vpChg);

        CfgUpgradeProgress cfgUpgrade = gData.cfgMyUpgradeProgress;
        int upgradeLvl = cfgUpgrade.UpgradeLvlCurGet(curStruct);
        int upgradeLvlNxt = upgradeLvl + 1;
        gData.MyUpgradeProgressUpdate(curStruct, upgradeLvlNxt);

        NetworkMgrOB2 network = NetworkMgrOB2.Instance;
        network.UpgradeInfoSave(cfgUpgrade.JsonSerialize());

        string structName = gData.StructureInfoGet(curStruct).mName;
        LblNotifyUpgradeSet(structName, upgradeLvlNxt);
    }

    void LblNotifyUpgradeSet(string unitName, int nxtLvl) {
        // For a unit named Tank and level 3 this gives "Tank Upgraded to Level 3".
        string str = unitName+ " Upgraded to Level " + nxtLvl;
        Notifier.Instance.Show(str, GameDefs.COLOR_ORANGE);
    }
    
    /// <summary>
    /// Refreshes everything tied to player level: HUD level and rank, collect rate and cap, bar
    /// caps, experience, window locks, a notice, and finally the HQ level.
    /// </summary>
    void OnPlayerLevelUp(int lvl) {
        print("LVL UP! " + lvl);

        mHud.playerInfoLevel = lvl;
        mHud.playerInfoRank = lvl;
        mBtnRescHQVp.resourcesPerHour = UnitHQ.VpGenerateRateGet(lvl);
        mBtnRescHQVp.resourcesCap = UnitHQ.VpGenerateCapGet(lvl);
        PlayerInfo info = GlobalDataGame.Instance.playerInfoMine;
        mHud.barVp.cap = UnitHQ.VpStoreCapGet(lvl);
        mHud.barXp.cap = (lvl < PlayerInfo.levelMax) ? info.expLvlNext - info.expLvlCur : info.expLvlCur;
        // The argument is not used by the handler, which reads experience from player info itself.
        OnPlayerExpUpdate(info.expLvlCur);

        mWndUnitTrainingOff.UnitAllLockEval(info, true);
        mWndUnitTrainingDef.UnitAllLockEval(info, true);
        mWndUnitUpgrade.UnitAllLockEval(info, true);

        Notifier.Instance.Show("Level Up!", GameDefs.COLOR_BLU_LIGHT);

        HQLevelEval();
    }

    /// <summary>
    /// Matches the HQ upgrade level to the level expected for the player's level. When they differ
    /// it writes and saves the new level, rebuilds the HQ, and recalibrates the collect date using
    /// the rate and cap of the level before.
    /// </summary>
    void HQLevelEval() {
        GlobalDataGame myData = GlobalDataGame.Instance;
        PlayerInfo playerInfo = myData.playerInfoMine;
        CfgUpgradeProgress upgradeCfg = myData.cfgMyUpgradeProgress;
        
        int lvlHQExpected = UnitHQ.HQLvlPlayerLvlEval(playerInfo.level);
		int lvlHQCurrent = upgradeCfg.UpgradeLvlCurGet(STRUCTURES.HQ);
        if (lvlHQCurrent != lvlHQExpected) {
            print("HQ LVL UP!!!");
            upgradeCfg.UpgradeLvlCurSet(STRUCTURES.HQ, lvlHQExpected);
            mRtsUnitFacade.StructureHQSetup(lvlHQExpected);
            NetworkMgrOB2.Instance.UpgradeInfoSave(upgradeCfg.JsonSerialize());

            //wallet - only set if we calibarate to different time
            int prevResourcesPerHour = UnitHQ.VpGenerateRateGet(playerInfo.level-1);
            int prevResourcesCap = UnitHQ.VpGenerateCapGet(playerInfo.level-1);
            string dateCal = mBtnRescHQVp.DateCollectedCapCalibrate(
                myData.dateCollectedResourceVP,
                prevResourcesPerHour, prevResourcesCap
                );
            if (dateCal != myData.dateCollectedResourceVP) { //if we calibrate time we resave
                myData.dateCollectedResourceVP = dateCal;
                NetworkMgrOB2.Instance.VictoryPtsCollectedDateSet(dateCal);
                print("SAVE DATAAAAAAAAEE");
            }
        }
    }

    /// <summary>
    /// The argument is ignored; the bar always shows experience within the current level from
    /// player info.
    /// </summary>
    void OnPlayerExpUpdate(int exp) {
        PlayerInfo plyrInfo = GlobalDataGame.Instance.playerInfoMine;
        mHud.barXp.ValueSet(plyrInfo.expFromLvlCur, plyrInfo.expFromLvlCur, true);
    }

    void OnLayoutDefenseSave() {

    }
}
