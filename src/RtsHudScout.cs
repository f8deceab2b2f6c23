/*
 * Shows the scouting HUD, with overworld, attack and back-to-base buttons, player info and a
 * rewards panel. Button events are pass-through accessors onto the buttons' OnClick delegates, and
 * isVisiting switches between the two sets of buttons.
 */
using UnityEngine;
using System;

public class RtsHudScout : MonoBehaviour
{
    [SerializeField]
        private tk2dUIItem
            mBtnOverWorld,
            mBtnAttack,
            mBtnBackBase;
        [SerializeField]
        private PanelPlayerInfo
            mPanelPlayerInfo;
        [SerializeField]
        private HUDRewards
            mHudRewards;

        public event Action OnBtnAttackClicked
        {
            add
            {
                // Handlers attach directly to the button, so mBtnAttack must be assigned before
                // anyone subscribes.
                mBtnAttack.OnClick += value;
            }
            remove
            {
                mBtnAttack.OnClick -= value;
            }

        }

        public event Action OnBtnOverworldClicked
        {
            add
            {
                mBtnOverWorld.OnClick += value;
            }
            remove
            {
                mBtnOverWorld.OnClick -= value;
            }
        }

        public event Action OnBtnBackToBaseClicked
        {
            add
            {
                mBtnBackBase.OnClick += value;
            }
            remove
            {
                mBtnBackBase.OnClick -= value;
            }
        }

        public PlayerInfo playerInfo
        {
            set
            {
                // Rank is computed from the level, as in the other HUDs, before name, level and
                // reputation are copied.
                mPanelPlayerInfo.rank = PlayerInfo.RankGet(value.level);
                mPanelPlayerInfo.name = value.name;
                mPanelPlayerInfo.level = value.level;
                mPanelPlayerInfo.reputation = value.rep;
            }
        }

        public bool isVisiting
        {
            set
            {
                // When visiting, the overworld and attack buttons and the rewards panel are hidden
                // and only back-to-base shows; false gives the reverse.
                mBtnOverWorld.gameObject.SetActive(!value);
                mBtnAttack.gameObject.SetActive(!value);
                mHudRewards.gameObject.SetActive(!value);
                mBtnBackBase.gameObject.SetActive(value);
            }
        }

        public void RewardSet(int rep, int vp, int exp)
        {
            mHudRewards.RewardSet(rep, vp, exp);
        }
}
