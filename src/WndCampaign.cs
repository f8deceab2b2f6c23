/*
 * Shows the briefing for one campaign mission and reports which of its buttons was pressed.
 * MissionDescriptionSet fills the mission number, title, description and reward labels, reading
 * titles and descriptions from a JSON text asset that is parsed on first use and kept in
 * mCfgMission. Button presses arrive through OnBtnClicked and go on to mOnBtnClicked listeners.
 */
using UnityEngine;

using Newtonsoft.Json;

public class WndCampaign : WndModalTransitionBase<WndCampaign.BTN>
{
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;

	[SerializeField] private tk2dTextMesh mLblMission;
	[SerializeField] private tk2dTextMesh mLblTitle;
	[SerializeField] private tk2dTextMesh mLblDescription;
	[SerializeField] private tk2dTextMesh mLblRewardXp;
	[SerializeField] private tk2dTextMesh mLblRewardVp;

	[SerializeField] private TextAsset mCfgMissionDescription;
	#endregion

	#region Event
	public event System.Action<BTN>	mOnBtnClicked;
	#endregion
	CfgMissionDescription mCfgMission;

	#region DATA

	public enum BTN
	{
		PLAY,
		REPLAY,
		CLOSE,
	}
	#endregion

	#region UNITY_CALLBACKS

	protected override void OnAwake()
	{		
	}

	public void MissionDescriptionSet(int missionId, int rewardXp, int rewardVp)
	{
		// mCfgMission starts as the default struct, whose mInfos is null, so the asset is parsed
		// only on the first call and later calls reuse the parsed array.
		if(mCfgMission.Equals(default(CfgMissionDescription)))
		{
			mCfgMission = CfgMissionDescription.JsonDeserialize(mCfgMissionDescription.text);
		}

		// Mission ids start at 1: missionId 3 reads mInfos[2], and an id of 0 or one past the
		// array's end throws.
		CfgMissionDescription.Info info = mCfgMission.mInfos[missionId - 1];

		mLblMission.text = "Mission " + missionId;
		mLblTitle.text = info.mTitle;
		mLblDescription.text = info.mDescription;

		mLblRewardXp.text = rewardXp.ToString();
		mLblRewardVp.text = rewardVp.ToString();
	}
	#endregion
	#region WND_CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	protected override void OnBtnClicked(BTN btnId)
	{
		if(mOnBtnClicked != null)
		{
			mOnBtnClicked(btnId);
		}
	}

	#endregion
}

public struct CfgMissionDescription
{
	public Info[] mInfos;

	public static CfgMissionDescription JsonDeserialize(string json)
	{			

		return JsonConvert.DeserializeObject<CfgMissionDescription>(json);
	}

	public struct Info
	{
		public string mTitle;
		public string mDescription;
	}
}
