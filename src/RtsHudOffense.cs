/*
 * Runs the offense-mode HUD: an end-game button and label, a battle timer, a countdown sprite, a
 * rewards panel, player info and a units panel. Awake routes presses on every child UI item into
 * mOnAnyHUDItmDown. It also records the unit pressed on the panel, which callers read through
 * unitSelected and clear with UnitPanelReset. Dock and UnDock show or hide the rewards, player
 * info and units panel together, and most other members push values straight into child widgets.
 */
using UnityEngine;
using System;

public class RtsHudOffense : MonoBehaviour
{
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
        mBtnEndGame;

    [SerializeField]
    private tk2dTextMesh
        mLblEndGame,
        mLblTimeHeading,
        mLblTime;
    [SerializeField]
    private CountdownSprite
        mCountdownSprite;
    [SerializeField]
    private HUDRewards
        mHudRewards;

    /// <summary>
    /// Last value written to lblTime. It starts at 0, so setting 0 before any other value leaves
    /// the label text as it was.
    /// </summary>
    private int
        mCurTime;
    private UNITS
        mUnitSelected = UNITS.NONE;

    public event Action OnBtnEndGameClicked
    {
        add
        {
            mBtnEndGame.OnClick += value;
        }
        remove
        {
            mBtnEndGame.OnClick -= value;
        }
    }

    public UNITS unitSelected
    {
        get
        {
            return mUnitSelected;
        }
    }

    public string lblTimeHeading
    {
        set
        {
            mLblTimeHeading.text = value;
        }
    }

    public int lblTime
    {
        set
        {
            if(mCurTime != value)
            {
                mCurTime = value;

                // Splits the seconds into minutes and a remainder: 125 gives min 2 and sec 5,
                // shown as "2m  5s", while 45 gives "45s" because a zero minute part is dropped.
                int min = mCurTime / 60;
                int sec = (int)Mathf.Repeat(mCurTime, 60);

                string mins = min > 0 ? min + "m  " : string.Empty;

                mLblTime.text = mins + sec + "s";
            }
        }
    }

    public bool countdownShow
    {
        set
        {
            mCountdownSprite.gameObject.SetActive(value);
        }
    }

    public PlayerInfo playerInfo
    {
        set
        {
            mPanelPlayerInfo.rank = PlayerInfo.RankGet(value.level);
            mPanelPlayerInfo.name = value.name;
            mPanelPlayerInfo.level = value.level;
            mPanelPlayerInfo.reputation = value.rep;
        }
    }

    public bool playerInfoShowRank
    {
        set
        {
            mPanelPlayerInfo.showRank = value;
        }
    }

    public string endGameLbl
    {
        set
        {
            mLblEndGame.text = value;
        }
    }

    public bool unitsPanelIgnoreInput
    {
        set
        {
            mPanelUnits.unitsPanelIgnoreInput = value;
        }
    }

    public bool rewardShow
    {
        set
        {
            mHudRewards.gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        tk2dUIItem[] arItms = GetComponentsInChildren<tk2dUIItem>(true);
        // Logs how many UI items were found, inactive ones included.
        print("UI ITMS:" + arItms.Length);
        foreach(tk2dUIItem itm in arItms)
        {
            itm.OnDown += OnAnyUIComponentDown;
        }

        mPanelUnits.mOnBtnDown += OnUnitsPanelDown;
    }

    //----------------------------------------------------------------
    #region DOCK 
    //----------------------------------------------------------------
    public void Dock()
    {
        // Goes through the rewardShow setter, so docking also activates the rewards panel's
        // GameObject.
        rewardShow = true;

        mPanelPlayerInfo.gameObject.SetActive(true);
        mPanelUnits.gameObject.SetActive(true);
    }

    public void UnDock()
    {
        rewardShow = false;

        mPanelPlayerInfo.gameObject.SetActive(false);
        mPanelUnits.gameObject.SetActive(false);
    }
    #endregion

    public void UnitPanelReset()
    {
        mUnitSelected = UNITS.NONE;
    }

    //----------------------------------------------------------------
    #region PANEL BUTTONS
    //----------------------------------------------------------------
    public void UnitPanelEnable(UNITS curUnit, bool enabled)
    {
        mPanelUnits.BtnEnable(curUnit, enabled);
    }

    public void UnitPanelCountSet(UNITS curUnit, int count)
    {
        mPanelUnits.UnitCountSet(curUnit, count);
    }

    public bool IsCursorOnPanelUnits()
    {
        return mPanelUnits.IsCursorOnPanel();
    }
    #endregion

    #region  COUNT DOWN
    //----------------------------------------------------------------
    public void TimeSet(int curTime)
    {
        // Only the countdown sprite is updated here; the lblTime label is separate and is not
        // touched.
        mCountdownSprite.TimeSet(curTime);
    }
    #endregion

    #region REWARDS
    //----------------------------------------------------------------
    public void RewardSet(int rep, int vp, int exp)
    {
        // Reward amounts pass straight through in the order reputation, VP, experience.
        mHudRewards.RewardSet(rep, vp, exp);
    }
    #endregion

    void OnAnyUIComponentDown()
    {  
        if(mOnAnyHUDItmDown != null)
            mOnAnyHUDItmDown();
    }

    void OnUnitsPanelDown(UNITS curUnit)
    {
        // Logs the pressed unit before storing it as the current selection. This HUD keeps no
        // structure selection.
        print(curUnit);
        mUnitSelected = curUnit;
    }
}
