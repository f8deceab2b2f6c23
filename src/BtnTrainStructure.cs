/*
 * Specialises the train button for STRUCTURES. On awake it loads the avatar sprite into both the
 * normal and locked sprites and fills the name and unlock-level labels from the structure config.
 * Each click handler raises its matching event with the button's structure type, if anything is
 * subscribed.
 */
using System;
using UnityEngine;

public class BtnTrainStructure : BtnTrain<STRUCTURES>
{
    public event Action<STRUCTURES> mOnBtnAddClick;
    public event Action<STRUCTURES> mOnBtnInfoClick;
    public event Action<STRUCTURES> mOnBtnRemoveClick;


    protected override void OnAwake()
    {
        int spriteId = mSpriteUnit.GetSpriteIdByName(GlobalDataGame.SpriteAvatarNameGet(mUnitType));
        mSpriteUnit.SetSprite(spriteId);
        mSpriteUnitLocked.SetSprite(spriteId);

        CfgUnitInfo unitInfo = GlobalDataGame.Instance.StructureInfoGet(mUnitType);
        mLblUnit.text = unitInfo.mName;
        mLblUnlock.text = "Unlock at \nLevel " + unitInfo.mPlayerLvlUnlock;
    }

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
        if(mOnBtnRemoveClick != null)
        {
            mOnBtnRemoveClick(mUnitType);
        }
    }
}
