/*
 * Gives the train button the same behaviour for UNITS. OnAwake takes the avatar sprite, name and
 * unlock level from the unit config. The add, info and remove handlers forward mUnitType through
 * their events when a listener is attached.
 */
using System;
using UnityEngine;

public class BtnTrainUnit : BtnTrain<UNITS>
{
    public event Action<UNITS> mOnBtnAddClick;
    public event Action<UNITS> mOnBtnInfoClick;
    public event Action<UNITS> mOnBtnRemoveClick;

    protected override void OnAwake()
    {
        CfgUnitInfo unitInfo = GlobalDataGame.Instance.UnitInfoGet(mUnitType);

        int spriteId = mSpriteUnit.GetSpriteIdByName(GlobalDataGame.SpriteAvatarNameGet(mUnitType));
        mSpriteUnit.SetSprite(spriteId);
        mSpriteUnitLocked.SetSprite(spriteId);

        mLblUnit.text = unitInfo.mName;
        mLblUnlock.text = "Unlock at \nLevel " + unitInfo.mPlayerLvlUnlock;

    }

    /// <summary>
    /// The null check skips raising the event when nothing is subscribed.
    /// </summary>
    protected override void OnBtnAdd()
    {
        if(mOnBtnAddClick != null)
        {
            mOnBtnAddClick(mUnitType);
        }
    }

    protected override void OnBtnInfoClick()
    {
        if (mOnBtnInfoClick != null)
        {
            mOnBtnInfoClick(mUnitType);
        }
    }

    protected override void OnBtnRemoveClick()
    {
        if (mOnBtnRemoveClick != null)
        {
            mOnBtnRemoveClick(mUnitType);
        }
    }
}
