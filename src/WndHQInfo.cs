/*
 * Shows the headquarters' stats at a given level, each followed by its gain at the next level,
 * plus a description. A model of the HQ is set up whenever the window is enabled. AttrSet writes
 * the current values from the unit config and from the HQ attributes in GlobalDataGame, then
 * NextLvlAttrSet appends the differences to the same labels.
 */
using UnityEngine;

public class WndHQInfo : WndModalTransitionBase<WndHQInfo.BTN>
{
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;
	[SerializeField] [EnumArrayMap( typeof( LBL ) )] private tk2dTextMesh[] mLbls;
	[SerializeField] private AvatarUnitInfoSetup mAvatarSetup;
	#endregion


	#region DATA	
	public enum BTN
	{
		CLOSE,
	}

	public enum LBL
	{
		LVL,
		LVL_NXT,
		HP,
		CAPACITY_OFF,
		CAPACITY_DEF,		
		VP_GEN_RATE,
		VP_GEN_CAP,
		VP_TOTAL,
		DESCRIPTION,
	}
	#endregion


	#region UNITY_CALLBACKS

	protected override void OnAwake()
	{
	}

	void OnEnable()
	{
		mAvatarSetup.gameObject.SetActive(true);
		mAvatarSetup.UnitModelSetup(STRUCTURES.HQ);
	}



	#endregion
	#region WND_CALLBACKS
	public void AttrSet(CfgUnitInfo info, int lvl)
	{		
		GlobalDataGame gdg = GlobalDataGame.Instance;
		UnitAttr nfo = info.AttrLvlGet(lvl);
		HQAttr hqAttr = gdg.HQAttrGet(lvl);		

		LblGet(LBL.LVL).text = "Level " + lvl;
		LblGet(LBL.HP).text = "Health: " + nfo.mHP;		

		LblGet(LBL.CAPACITY_OFF).text = "Attack Force capacity: " + hqAttr.mOffCapacity;
		LblGet(LBL.CAPACITY_DEF).text = "Defence Force capacity: " + hqAttr.mDefCapacity;

		LblGet(LBL.VP_GEN_RATE).text = "VP generation per hour: " + hqAttr.mGenRate;
		LblGet(LBL.VP_GEN_CAP).text = "VP generation capacity: " + hqAttr.mGenCap;
		LblGet(LBL.VP_TOTAL).text = "VP total capacity: " + hqAttr.mStoreCap;

		#region next level attrib diff
		// This must run after the current values are written, because it appends to those labels.
		NextLvlAttrSet(info, nfo, hqAttr, lvl);	
		#endregion

		LblGet(LBL.DESCRIPTION).text = info.mDescription;		
	}

	private void NextLvlAttrSet(CfgUnitInfo info, UnitAttr curAttr, HQAttr curHqAttr, int lvl)
	{
		// At or past the maximum upgrade level, no gains are appended and only the next-level
		// label changes.
		if(lvl >= info.upgradeLvlMax)
		{
			LblGet (LBL.LVL_NXT).text = "At maximum level";
			return;
		}		

		lvl++;
		string c  = "^c0f0f +";
		GlobalDataGame gdg = GlobalDataGame.Instance;
		UnitAttr nfo = info.AttrLvlGet(lvl);
		HQAttr hqAttr = gdg.HQAttrGet(lvl);

		// Shows the player level stored with the next level's HQ attributes.
		LblGet (LBL.LVL_NXT).text = "Next auto upgrade at player level " + hqAttr.mPlayerLvl;

		// Each gain is the next value minus the current one: health 500 now and 650 next appends
		// the prefix followed by 150.
		LblGet(LBL.HP).text += c + (nfo.mHP - curAttr.mHP);
		LblGet(LBL.CAPACITY_OFF).text += c + (hqAttr.mOffCapacity - curHqAttr.mOffCapacity);
		LblGet(LBL.CAPACITY_DEF).text += c + (hqAttr.mDefCapacity - curHqAttr.mDefCapacity);

		LblGet(LBL.VP_GEN_RATE).text += c + (hqAttr.mGenRate - curHqAttr.mGenRate);
		LblGet(LBL.VP_GEN_CAP).text += c + (hqAttr.mGenCap - curHqAttr.mGenCap);
		LblGet(LBL.VP_TOTAL).text += c + (hqAttr.mStoreCap - curHqAttr.mStoreCap);		
	}

	private tk2dTextMesh LblGet(LBL lblId)
	{
		// The label array is indexed by LBL, so every LBL value needs a slot.
		return mLbls[(int)lblId];
	}
	#endregion

	#region CLICK CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	#endregion

}
