/*
 * Shows the end-of-game summary: a title, the reward heading, rp, vp and xp rewards with optional
 * bonus amounts, and an avatar for each unit type that took casualties. Callers set the title and
 * heading through write-only properties, then call RewardsSet, RewardsBonusSet and UnitCasualtySet
 * to fill in the rest.
 */
using UnityEngine;

public class WndGameEndSummary : WndModalTransitionBase<WndGameEndSummary.BTN>
{	
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;

	[SerializeField] private tk2dTextMesh mLblTitle;
	[SerializeField] [EnumArrayMap (typeof(LBL))] private tk2dTextMesh[] mLblRewards;
	[SerializeField] [EnumArrayMap (typeof(LBL))] private tk2dTextMesh[] mLblRewardsBonus;

	[SerializeField] private tk2dTextMesh mLblRewardHeading;
	[SerializeField] private tk2dTextMesh mLblRewardHeadingBonus;

	[SerializeField] private tk2dTextMesh mLblCasualtyNone;
	[SerializeField] private LayoutSizerDynamic mLayoutSizer;
	[SerializeField] private UnitAvatarCount mPrefabAvatar;
	#endregion

	#region DATA
	public enum BTN
	{
		NONE = -1,
		RETURN,
	}

	private enum LBL
	{
		RP,
		VP,
		XP,
	}

	public string title
	{
		set
		{
			mLblTitle.text = value;
		}
	}

	public string rewardHeading
	{
		set
		{
			mLblRewardHeading.text = value;
		}
	}
	#endregion

	#region UNITY_CALLBACKS
	protected override void OnAwake()
	{
	}
	#endregion
	#region WND_CALLBACKS

	public void RewardsSet(int rp, int vp, int xp)
	{		
		// The label arrays are indexed by LBL, so entry 0 is rp, 1 is vp and 2 is xp.
		mLblRewards[(int)LBL.RP].text = rp.ToString();
		mLblRewards[(int)LBL.VP].text = vp.ToString();
		mLblRewards[(int)LBL.XP].text = xp.ToString();
	}

	public void RewardsBonusSet(int rp, int vp, int xp)
	{
		// With no bonus at all, the bonus heading is hidden and the main heading moves to local y
		// 0.4; the bonus labels are not written.
		if((rp == 0) && (vp == 0) && (xp == 0))
		{
			mLblRewardHeadingBonus.gameObject.SetActive(false);
			Transform t = mLblRewardHeading.transform;
			Vector3 pos = t.localPosition;
			pos.y = .4f;
			t.localPosition = pos;
			return;
		}

		mLblRewardsBonus[(int)LBL.RP].text = rp.ToString();
		mLblRewardsBonus[(int)LBL.VP].text = vp.ToString();
		mLblRewardsBonus[(int)LBL.XP].text = xp.ToString();
	}

	public void UnitCasualtySet(int[] unitCasualty)
	{	
		System.Collections.Generic.List<UnitAvatarCount> avatars = new System.Collections.Generic.List<UnitAvatarCount>();

		for (int i = 0; i < (int)UNITS.MAX; i++) 
		{
			// unitCasualty needs at least UNITS.MAX entries, and types with zero or negative
			// casualties get no avatar.
			if(unitCasualty[i] <= 0)
				continue;

			// Each call makes new copies of the prefab rather than reusing earlier ones.
			UnitAvatarCount avatar = (UnitAvatarCount)Instantiate(mPrefabAvatar);
			avatar.gameObject.SetActive(true);
			avatar.CountSet((UNITS)i, unitCasualty[i]);

			avatars.Add(avatar);
		}

		float offset = mLayoutSizer.AssignPos<UnitAvatarCount>(avatars.ToArray());

		Transform t = mLayoutSizer.transform;
		Vector3 v = t.localPosition;
		// AssignPos returns an offset, and shifting the sizer left by half of it centers the row;
		// an offset of 3 puts it at x -1.5.
		v.x = -offset * .5f;
		t.localPosition = v;

		mLblCasualtyNone.gameObject.SetActive((avatars.Count == 0));
	}



	#endregion
	#region CLICK CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	#endregion
	#region INTERNAL_LOGIC
	#endregion
}
