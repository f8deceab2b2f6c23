/*
 * Drives the defense-mode HUD: a row of buttons, a units and structures panel, player info and two
 * progress bars. Its public events are pass-through accessors that attach handlers straight to the
 * tk2d buttons or to the panel's callbacks, so the class keeps no handler lists of its own. Awake
 * wires every child UI item to one "any item pressed" callback, and wires the panel's press
 * callbacks to the selection fields. Callers read those fields through unitSelected and
 * structureSelected and clear them with UnitPanelReset. Player data flows one way, from the
 * setters into the info panel.
 */
using UnityEngine;
using System;

public class RtsHudDefense : MonoBehaviour
{
    /// <summary>
    /// Raised whenever any tk2dUIItem under this object is pressed down, including items that were
    /// inactive when Awake ran; it stays null until someone subscribes.
    /// </summary>
    public Action
        mOnAnyHUDItmDown;

    [SerializeField]
    private HUDUnitsPanel
        mPanelUnits;
    [SerializeField]
    private PanelPlayerInfo
        mPanelPlayerInfo;
    [SerializeField]
    private tk2dUIItem
        mBtnOverworld,
        mBtnTrainingOff,
        mBtnTrainingDef,
        mBtnUpgrading,
        mBtnUpgradeReset,
        mBtnDefenseLog,
        mBtnLeaderboard,
        mBtnSettings;

    [SerializeField]
    private HUDProgressBar
        mProgressBarVp,
        mProgressBarExp;

    /// <summary>
    /// Last unit and last structure pressed on the panel. Each is set on its own, so pressing a
    /// unit leaves an earlier structure selection in place until UnitPanelReset.
    /// </summary>
    private UNITS
        mUnitSelected = UNITS.NONE;
    private STRUCTURES
        mStructureSelected = STRUCTURES.NONE;

    //----------------------------------------------------------------
    #region EVENTS
    //----------------------------------------------------------------
    public event Action OnBtnOverworldClicked
    {
        add
        {
            // Handlers live on the button's own OnClick delegate, so removing one needs the same
            // delegate that was added. The button field must be assigned in the inspector before
            // anyone subscribes.
            mBtnOverworld.OnClick += value;
        }
        remove
        {
            mBtnOverworld.OnClick -= value;
        }
    }

    public event Action OnBtnTrainingClickedOff
    {
        add
        {
            mBtnTrainingOff.OnClick += value;
        }
        remove
        {
            mBtnTrainingOff.OnClick -= value;
        }
    }

    public event Action OnBtnTrainingClickedDef
    {
        add
        {
            mBtnTrainingDef.OnClick += value;
        }
        remove
        {
            mBtnTrainingDef.OnClick -= value;
        }
    }

    public event Action OnBtnUpgradingClicked
    {
        add
        {
            mBtnUpgrading.OnClick += value;
        }
        remove
        {
            mBtnUpgrading.OnClick -= value;
        }
    }

    public event Action OnBtnUpgradeReset
    {
        add
        {
            mBtnUpgradeReset.OnClick += value;
        }
        remove
        {
            mBtnUpgradeReset.OnClick -= value;
        }
    }

    public event Action OnBtnDefenseLog
    {
        add
        {
            mBtnDefenseLog.OnClick += value;
        }
        remove
        {
            mBtnDefenseLog.OnClick -= value;
        }
    }

    public event Action OnBtnLeaderboard
    {
        add
        {
            mBtnLeaderboard.OnClick += value;
        }
        remove
        {
            mBtnLeaderboard.OnClick -= value;
        }
    }

    public event Action<UNITS> OnBtnUnitDeployDismiss
    {
        add
        {
            // Dismiss presses on the panel reach subscribers with the unit type the panel reports.
            mPanelUnits.mOnBtnDismiss += value;
        }
        remove
        {
            mPanelUnits.mOnBtnDismiss -= value;
        }
    }

    public event Action<STRUCTURES> OnBtnStructureDeployDismiss
    {
        add
        {
            mPanelUnits.mOnBtnDismissStruct += value;
        }
        remove
        {
            mPanelUnits.mOnBtnDismissStruct -= value;
        }
    }

    public event Action OnBtnSettings
    {
        add
        {
            mBtnSettings.OnClick += value;
        }
        remove
        {
            mBtnSettings.OnClick -= value;
        }
    }

    #endregion

    //----------------------------------------------------------------
    #region PROPERTY
    //----------------------------------------------------------------
    public UNITS unitSelected
    {
        get
        {
            return mUnitSelected;
        }
    }

    public STRUCTURES structureSelected
    {
        get
        {
            return mStructureSelected;
        }
    }

    public int playerInfoLevel
    {
        set
        {
            mPanelPlayerInfo.level = value;
        }
    }

    public int playerInfoRank
    {
        set
        {
            // The incoming value goes through PlayerInfo.RankGet before reaching the panel, the
            // same conversion the playerInfo setter applies to the level.
            mPanelPlayerInfo.rank = PlayerInfo.RankGet(value);
        }
    }

    public HUDProgressBar barXp
    {
        get
        {
            return mProgressBarExp;
        }
    }

    public HUDProgressBar barVp
    {
        get
        {
            return mProgressBarVp;
        }
    }

    public PlayerInfo playerInfo
    {
        set
        {
            // Rank is derived from the level rather than read from the info object; name, level
            // and reputation are then copied onto the panel.
            mPanelPlayerInfo.rank = PlayerInfo.RankGet(value.level);
            mPanelPlayerInfo.name = value.name;
            mPanelPlayerInfo.level = value.level;
            mPanelPlayerInfo.reputation = value.rep;
        }
    }

    #endregion

    void Awake()
    {
        // Passing true includes inactive children, so items shown later still report presses
        // through mOnAnyHUDItmDown.
        tk2dUIItem[] arItms = GetComponentsInChildren<tk2dUIItem>(true);
        foreach(tk2dUIItem itm in arItms)
        {
            itm.OnDown += OnAnyUIComponentDown;
        }

        mPanelUnits.mOnBtnDown += OnUnitsPanelDown;
        mPanelUnits.mOnBtnDownStruct += OnStructurePanelDown;

        //disable units
        mPanelUnits.BtnEnable(UNITS.AIR_CHINOOK, false);
        mPanelUnits.BtnEnable(UNITS.AIR_F15, false);
        mPanelUnits.BtnEnable(UNITS.AIR_F16, false);
    }

    public void UnitPanelReset()
    {
        // Clears both selections back to NONE, the same values the fields start with.
        mUnitSelected = UNITS.NONE;
        mStructureSelected = STRUCTURES.NONE;
    }

    //----------------------------------------------------------------
    #region PANEL BUTTONS
    //----------------------------------------------------------------
    public bool IsCursorOnPanelUnits()
    {
        return mPanelUnits.IsCursorOnPanel();
    }

    public void UnitPanelCountSet(UNITS curUnit, int count)
    {
        mPanelUnits.UnitCountSet(curUnit, count);
    }

    public void StructurePanelCountSet(STRUCTURES curStructure, int count)
    {
        mPanelUnits.StructureCountSet(curStructure, count);
    }
    #endregion

    void OnAnyUIComponentDown()
    {
        // The null check keeps presses harmless when nothing has subscribed.
        if(mOnAnyHUDItmDown != null)
            mOnAnyHUDItmDown();
    }

    void OnUnitsPanelDown(UNITS curUnit)
    {
        mUnitSelected = curUnit;
    }

    void OnStructurePanelDown(STRUCTURES curStruct)
    {
        mStructureSelected = curStruct;
    }
}
