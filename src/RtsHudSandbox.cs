/*
 * Controls the sandbox HUD, which has two unit panels (top and bottom), toggles for range display,
 * camera view, faction and enemy placement, and an overworld button. A press on either panel sets
 * one current unit or structure, clears the other kind, and records in isTopPanel which panel it
 * came from. Toggle callbacks update their labels and pass the new state on through the public
 * mOnToggle actions. FactionToggle enables the air units on just one of the two panels, and Awake
 * applies the starting offense faction before any toggle event.
 */
using UnityEngine;
using System;

public class RtsHudSandbox : MonoBehaviour
{
    public System.Action<bool>
        mOnToggleView;
    public System.Action<bool>
        mOnToggleSandboxMode;
    public System.Action<bool>
        mOnToggleOffenseDefense;
    public Action
        mOnAnyHUDItmDown,
        mOnBtnOverworldClicked;

    [SerializeField]
    private HUDUnitsPanel
        mPanelUnitsTop,
        mPanelUnitsBot;
    [SerializeField]
    private tk2dUIItem
    mBtnOverworld;
    [SerializeField]
    private tk2dUIToggleButton
        mToggleShowRange,
        mToggleCamera,
        mToggleFaction,
        mToggleSandbox;
    [SerializeField]
    private tk2dTextMesh
        mLblCamera,
        mLblFaction,
        mLblSandbox;
    [SerializeField]
    private Camera
        mUiCam;

    /// <summary>
    /// mIsOffenseMode starts true, and Awake applies that value to the faction label and to both
    /// panels.
    /// </summary>
    private bool
        mIsTopPanel,
        mIsOffenseMode = true;
    private UNITS
        mCurUnit = UNITS.NONE;
    private STRUCTURES
        mCurStructure = STRUCTURES.NONE;

    public bool isOffsenseMode
    {
        set
        {
            // The faction is applied directly after the toggle is set, so the label and panels
            // follow the new value.
            mToggleFaction.IsOn = value;
            FactionToggle(value);
        }
    }

    public UNITS unitCur
    {
        get
        {
            return mCurUnit;
        }
    }

    public STRUCTURES structureCur
    {
        get
        {
            return mCurStructure;
        }
    }

    public bool isTopPanel
    {
        get
        {
            return mIsTopPanel;
        }
    }

    void Awake()
    {
        mPanelUnitsTop.mOnBtnDown += OnPanelDownTop;
        mPanelUnitsBot.mOnBtnDown += OnPanelDownBot;
        mPanelUnitsTop.mOnBtnDownStruct += OnPanelDownTopStruct;
        mPanelUnitsBot.mOnBtnDownStruct += OnPanelDownBotStruct;

        //UI toggle buttons
        mToggleShowRange.OnToggle += OnToggleShowRange;
        mToggleCamera.OnToggle += OnToggleCamera;
        mToggleFaction.OnToggle += OnToggleFaction;
        mToggleSandbox.OnToggle += OnToggleSandbox;
        mBtnOverworld.OnClick += OnBtnOverworldClicked;

        // Applies the starting faction to the label and panels, then sets the toggle button to
        // match.
        FactionToggle(mIsOffenseMode);

        mToggleFaction.IsOn = mIsOffenseMode;

        tk2dUIItem[] arItms = GetComponentsInChildren<tk2dUIItem>(true);
        foreach(tk2dUIItem itm in arItms)
        {
            itm.OnDown += OnAnyUIComponentDown;
        }
    }

    void OnAnyUIComponentDown()
    {
        if(mOnAnyHUDItmDown != null)
            mOnAnyHUDItmDown();
    }

    public void UnitPanelReset()
    {
        mCurUnit = UNITS.NONE;
        mCurStructure = STRUCTURES.NONE;
    }

    void OnPanelDownTop(UNITS curUnit)
    {
        // A unit press clears any structure selection, so at most one of unitCur and structureCur
        // is set at a time.
        mCurUnit = curUnit;
        mCurStructure = STRUCTURES.NONE;
        //use this for sandbox placement
        mIsTopPanel = true;
    } 

    void OnPanelDownBot(UNITS curUnit)
    {
        mCurUnit = curUnit;
        mCurStructure = STRUCTURES.NONE;
        //use this for sandbox placement
        mIsTopPanel = false;
    }

    void OnPanelDownTopStruct(STRUCTURES curStruct)
    {
        // Mirrors the unit handlers: a structure press clears the unit, and the panel flag records
        // the side.
        mCurUnit = UNITS.NONE;
        mCurStructure = curStruct;
        //use this for sandbox placement
        mIsTopPanel = true; 
    } 

    void OnPanelDownBotStruct(STRUCTURES curStruct)
    {
        mCurUnit = UNITS.NONE;
        mCurStructure = curStruct;
        //use this for sandbox placement
        mIsTopPanel = false;
    }

    void OnToggleShowRange(tk2dUIToggleButton curToggle)
    {
        // This writes a static flag, so the setting applies to every LineRangeDisplay at once, not
        // only to objects under this HUD.
        LineRangeDisplay.SHOW_LINE_RANGE = curToggle.IsOn;
    }

    void OnToggleCamera(tk2dUIToggleButton curToggle)
    {
        // On means top view, and the same bool goes to mOnToggleView.
        mLblCamera.text = curToggle.IsOn? "ViewTop":"ViewIsometric";

        if(mOnToggleView != null) 
            mOnToggleView(curToggle.IsOn);
        
    }

    void OnToggleFaction(tk2dUIToggleButton curToggle)
    {
        FactionToggle(curToggle.IsOn);

        if(mOnToggleOffenseDefense != null) 
            mOnToggleOffenseDefense(curToggle.IsOn);
    }

    void OnToggleSandbox(tk2dUIToggleButton curToggle)
    {
        // Enemy placement uses the top panel, so that panel is shown only while this toggle is on.
        mPanelUnitsTop.gameObject.SetActive(curToggle.IsOn);

        mLblSandbox.text = curToggle.IsOn? "PlaceEnemyOn":"PlaceEnemyOff";

        if(mOnToggleSandboxMode != null) 
            mOnToggleSandboxMode(curToggle.IsOn);
    }

    void OnBtnOverworldClicked()
    {
        if(mOnBtnOverworldClicked != null) 
            mOnBtnOverworldClicked();
    }

    void FactionToggle(bool isOffense)
    {
        if(isOffense)
        {
            mLblFaction.text = "Offense";
        }
        else
        {
            mLblFaction.text = "Defense";
        }

        mIsOffenseMode = isOffense;

        // With offense, AIR_CHINOOK, AIR_F15 and AIR_F16 are disabled on the top panel and enabled
        // on the bottom one; with defense the two panels swap, so only one side can deploy them.
        if(mIsOffenseMode)
        {
            BtnSpecialUnitsEnable(mPanelUnitsTop, false);
            BtnSpecialUnitsEnable(mPanelUnitsBot, true);
        }
        else
        {
            BtnSpecialUnitsEnable(mPanelUnitsTop, true);
            BtnSpecialUnitsEnable(mPanelUnitsBot, false);
        }
    }

    public void BtnSpecialUnitsEnable(HUDUnitsPanel btnList, bool enabled)
    {
        btnList.BtnEnable(UNITS.AIR_CHINOOK, enabled);
        btnList.BtnEnable(UNITS.AIR_F15, enabled);
        btnList.BtnEnable(UNITS.AIR_F16, enabled); 
    }

    public void BtnEnable(UNITS curUnit, bool enabled, bool isTopPanel)
    {
        // Picks the panel by isTopPanel, so a caller can enable one unit on one side without
        // touching the other.
        HUDUnitsPanel btnList = isTopPanel ? mPanelUnitsTop : mPanelUnitsBot;

        btnList.BtnEnable(curUnit, enabled);
    }

    public bool IsCursorOnPanelUnits()
    {
        // Only active panels are tested: the bottom one first, then the top one only if the bottom
        // did not already report the cursor. With both panels hidden the result is false.
        bool ret = false;

        if(mPanelUnitsBot.gameObject.activeSelf)
            ret = mPanelUnitsBot.IsCursorOnPanel();

        if(mPanelUnitsTop.gameObject.activeSelf)
        {   
            if(!ret) ret = mPanelUnitsTop.IsCursorOnPanel();
        }

        return ret;
    }
}
