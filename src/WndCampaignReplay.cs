/*
 * Lets the player pick a campaign mission from a scrollable row of toggle buttons. OnAwake loads
 * the mission titles, locks every button after the player's latest reached mission and selects
 * that mission. Start scrolls the selected button into view. OnToggleChange then tracks the choice
 * in mMissionIdx, and selectedMission hands it out as a 1-based number.
 */
using UnityEngine;

public class WndCampaignReplay : WndModalTransitionBase<WndCampaignReplay.BTN>
{
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;
	[SerializeField] private TextAsset mCfgMissionDescription;
	#endregion

	#region Event
	public event System.Action<BTN>	mOnBtnClicked;
	public System.Action<int>	mOnMissionSelect;
	#endregion

	private int mMissionIdx;
	private tk2dUIToggleButtonGroup mToggleGroup;
	private BtnMission[] mBtnMissions;

	#region DATA
	public int selectedMission
	{
		get
		{
			// mMissionIdx is 0-based, so index 2 reads as mission 3.
			return mMissionIdx + 1;
		}		
	}

	public enum BTN
	{
		DONE,
		CLOSE,
		UNLOCK,
	}
	#endregion
	#region UNITY_CALLBACKS
	protected override void OnAwake()
	{	
		mToggleGroup = GetComponentInChildren<tk2dUIToggleButtonGroup>();
		mToggleGroup.OnChange += OnToggleChange;

		mMissionIdx = GlobalDataGame.Instance.missionProgress - 1;

		CfgMissionDescription cfgDesc = CfgMissionDescription.JsonDeserialize(mCfgMissionDescription.text);
		mBtnMissions = GetComponentsInChildren<BtnMission>();		

		// Example: missionProgress 5 gives index 4, and with only 3 mission buttons the clamp
		// lowers it to 2.
		mMissionIdx = Mathf.Clamp(mMissionIdx, 0, mBtnMissions.Length - 1);

		for (int i = 0; i < mBtnMissions.Length; i++) 
		{
			// The config must hold at least one entry per mission button, or this index throws.
			CfgMissionDescription.Info desc = cfgDesc.mInfos[i];
			// Buttons after the reached mission are locked: with index 1, the first two stay open.
			bool locked = (i > mMissionIdx);

			mBtnMissions[i].MissionLblSet(i + 1, desc.mTitle, locked);
		}

		mToggleGroup.SelectedIndex = mMissionIdx;
	}
	private void Start()
	{
		tk2dUIToggleButton btn = mToggleGroup.SelectedToggleButton;
		tk2dUIScrollableArea scrollArea = GetComponentInChildren<tk2dUIScrollableArea>();
		// Turns the button's x position into the area's scroll value by dividing it by how far the
		// content can scroll.
		scrollArea.Value = btn.transform.localPosition.x / (scrollArea.ContentLength - scrollArea.VisibleAreaLength);
	}
	#endregion
	#region WND_CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	protected override void OnBtnClicked(BTN btnId)
	{
		// DONE also closes the window and UNLOCK also unlocks every button, but each button, CLOSE
		// included, is still passed to mOnBtnClicked.
		if(btnId == BTN.DONE)
		{
			WndClose();
		}
		else if(btnId == BTN.UNLOCK)
		{
			UnlockAll();
		}

		if(mOnBtnClicked != null)
		{
			mOnBtnClicked(btnId);
		}
	}

	private void UnlockAll()
	{
		for (int i = 0; i < mBtnMissions.Length; i++) 
		{
			mBtnMissions[i].locked = false;
		}
	}

	private void OnToggleChange(tk2dUIToggleButtonGroup toggleGroup)
	{
		mMissionIdx = toggleGroup.SelectedIndex;
	}

	#endregion
}
