/*
 * Shows one defense record: a heading chosen by win or loss, the opponent's name and level, and
 * avatars counting the units deployed and destroyed for each unit type. Avatars come from a pool
 * found in OnAwake. UnitInfoCountSet returns the previous avatars to the pool, takes new ones for
 * each positive count and lays both lists out through their layout sizers. Each "none" label is
 * shown on clearing and hidden once its list gets an avatar.
 */
using UnityEngine;
using System.Collections.Generic;

public class WndDefenseLogDetail : WndModalTransitionBase<WndDefenseLogDetail.BTN>
{
	#region INSPECTOR VARIABLES

	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;
	[SerializeField] private tk2dTextMesh mLblHeading;
	[SerializeField] private tk2dTextMesh mLblOppName;
	[SerializeField] private tk2dTextMesh mLblOppLvl;
	[SerializeField][Space(10)] private tk2dTextMesh mLblNoneDeployed;
	[SerializeField] private tk2dTextMesh mLblNoneDestroyed;

	[SerializeField][Space(10)] private LayoutSizerDynamic mLayoutSizerDeploy;
	[SerializeField] private LayoutSizerDynamic mLayoutSizerDestroyed;

	[SerializeField][Space(10)] private Renderer mBgRenderer;

	private PoolUnitAvatarCount mPoolAvatar;
	private List<UnitAvatarCount> mAvatarDeployed = new List<UnitAvatarCount>();
	private List<UnitAvatarCount> mAvatarDestroyed = new List<UnitAvatarCount>();

	#endregion
	#region DATA	
	public enum BTN
	{
		CLOSE,
	}	
	#endregion

	#region UNITY_CALLBACKS
	protected override void OnAwake()
	{
		mPoolAvatar = GetComponentInChildren<PoolUnitAvatarCount>();
	}

	#endregion
	#region WND_CALLBACKS
	public void RepositionAvatars()
	{
		mLayoutSizerDeploy.AssignPos<UnitAvatarCount>(mAvatarDeployed.ToArray());
		mLayoutSizerDestroyed.AssignPos<UnitAvatarCount>(mAvatarDestroyed.ToArray());		
	}

	public void UnitInfoCountSet(int[] deployed, int[] destroyed)
	{
		UnitClearAll();

		// Both arrays are indexed by unit type and need at least UNITS.MAX entries. For example,
		// deployed {0, 2, ...} adds no deployed avatar for the first type and one showing 2 for
		// the second.
		for (int i = 0; i < (int)UNITS.MAX; i++) 
		{
			UNITS unit = (UNITS)i;
			UnitAddDeployed(unit, deployed[i]);
			UnitAddDestroyed(unit, destroyed[i]);

		}

		RepositionAvatars();
	}
	#endregion
	#region CLICK CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}
	#endregion

	#region INTERNAL_LOGIC
	private void UnitAddDeployed(UNITS unit, int count)
	{
		// A zero or negative count adds no avatar and leaves the "none" label showing.
		if(count <= 0)
			return;

		UnitAvatarCount avatar = mPoolAvatar.UnitAvatarGet(unit, count);
		// Each avatar takes the background renderer's material.
		avatar.matSprite = mBgRenderer.material;
		UiItmAdd(avatar.gameObject);

		mAvatarDeployed.Add(avatar);


		mLblNoneDeployed.gameObject.SetActive(false);
	}

	private void UnitAddDestroyed(UNITS unit, int count)
	{
		if(count <= 0)
			return;

		UnitAvatarCount avatar = mPoolAvatar.UnitAvatarGet(unit, count);
		avatar.matSprite = mBgRenderer.material;
		UiItmAdd(avatar.gameObject);

		mAvatarDestroyed.Add(avatar);

		mLblNoneDestroyed.gameObject.SetActive(false);
	}

	private void UnitClearAll()
	{
		// Avatars go back to the pool before the lists are cleared, so repeated calls reuse them.
		foreach(UnitAvatarCount avatar in mAvatarDeployed)
		{
			mPoolAvatar.Release(avatar);
		}

		foreach(UnitAvatarCount avatar in mAvatarDestroyed)
		{
			mPoolAvatar.Release(avatar);
		}

		mAvatarDeployed.Clear();
		mAvatarDestroyed.Clear();

		mLblNoneDeployed.gameObject.SetActive(true);
		mLblNoneDestroyed.gameObject.SetActive(true);		
	}

	public void OpponentInfoSet(string name, int lvl, bool isDefended)	
	{
		mLblHeading.text = (isDefended) ? "We defended our base against" : "Our base was raided by";

		// A null name leaves the previous name on the label.
		if(name != null)
			mLblOppName.text = name;

		mLblOppLvl.text = lvl.ToString();
	}
	#endregion

}
