/*
 * Unit information window that shows a unit or structure model through an avatar setup object and
 * fills stat labels for a given level. Both AttrSet overloads set up the model, then share
 * LblAttrSet. LblAttrSet takes level-dependent values from AttrLvlGet and the rest from the config
 * itself. Labels are reached by using an enum value as the index into serialized arrays mapped to
 * LBL and LBL_VS.
 */
using UnityEngine;

public class WndUnitInfo : WndModalTransitionBase<WndUnitInfo.BTN>{
	[SerializeField] [EnumArrayMapAttribute(typeof(BTN))] tk2dUIItem[] mBtns;
	[SerializeField] [EnumArrayMapAttribute(typeof(LBL))] protected tk2dTextMesh[] mLbls;
	[SerializeField] [EnumArrayMapAttribute(typeof(LBL_VS))] protected tk2dTextMesh[] mLblsVs;
	[SerializeField] [Space(20)] tk2dTextMesh mLblUnitName;
	[SerializeField] AvatarUnitInfoSetup mAvatarSetup;

	GameObject mPrevAvatar;

	public enum BTN{
		CLOSE,
		UPGRADE
	}

	public enum LBL{
		TITLE,
		HP,
		DMG_SEC,
		DMG,
		RATE,
		SPD,
		RANGE,
		COST,
		LVL,
		SPACE,
		DESCRIPTION
	}

	public enum LBL_VS{
		INFANTRY,
		VEHICLE,
		AIR,
		SHIP,
		STRUCTURE
	}

	/// <summary>
	/// Indexed by a DMG_RATING's integer value, with out-of-range ratings clamped in VsLblEval.
	/// </summary>
	readonly string[] VS_RATINGS = {
		"^cf00f None", "^cfb0f Bad", "^c0eff Good", "^c0f0f Superb"
	};

	protected override void OnAwake(){
	}

	/// <summary>
	/// The avatar object is visible only while this window is enabled.
	/// </summary>
	void OnEnable(){
		mAvatarSetup.gameObject.SetActive(true);
		LblGet(LBL.TITLE).text = "Unit Info";
	}

	void OnDisable(){
		if(mAvatarSetup != null){
			mAvatarSetup.gameObject.SetActive(false);
		}
	}

	public virtual void AttrSet(UNITS unitType, CfgUnitInfo info, int lvl){
		mAvatarSetup.UnitModelSetup(unitType);
		LblAttrSet(info, lvl);
	}

	public virtual void AttrSet(STRUCTURES type, CfgUnitInfo info, int lvl){
		mAvatarSetup.UnitModelSetup(type);
		LblAttrSet(info, lvl);
	}

	void LblAttrSet(CfgUnitInfo info, int lvl){
		// Every refill hides the upgrade button and shows the description.
		mBtns[(int)BTN.UPGRADE].gameObject.SetActive(false);
		LblGet(LBL.DESCRIPTION).gameObject.SetActive(true);
		UnitAttr attr = info.AttrLvlGet(lvl);
		mLblUnitName.text = info.mName;
		// Damage per shot divided by rate of fire, e.g. 10 damage every 0.5 s gives 20.
		LblHeadingSet(LblGet(LBL.DMG_SEC), "Damage Per Sec: ", Util.RoundTo1Decimal(attr.mDmgPerShot / info.mRateOfFire));
		LblHeadingSet(LblGet(LBL.DMG), "Damage Per Shot: ", attr.mDmgPerShot);
		LblHeadingSet(LblGet(LBL.RATE), "Rate of Fire: ", info.mRateOfFire, "s");
		LblHeadingSet(LblGet(LBL.SPD), "Speed: ", info.mSpd);
		LblHeadingSet(LblGet(LBL.RANGE), "Range: ", info.mRange);
		LblHeadingSet(LblGet(LBL.SPACE), "Space: ", info.mSpaceCapacity);
		LblGet(LBL.DESCRIPTION).text = info.mDescription;
		LblGet(LBL.HP).text = "Health: " + attr.mHP;
		LblGet(LBL.COST).text = "Cost: " + attr.mUnitCost;
		LblGet(LBL.LVL).text = "Level " + lvl;
		LblGet(LBL_VS.INFANTRY).text = "Vs Infantry: " + VsLblEval(info.DamageRatingGet(UNIT_CATEGORY.INFANTRY));
		LblGet(LBL_VS.VEHICLE).text = "Vs Vehicle: " + VsLblEval(info.DamageRatingGet(UNIT_CATEGORY.VEHICLE));
		LblGet(LBL_VS.AIR).text = "Vs Air: " + VsLblEval(info.DamageRatingGet(UNIT_CATEGORY.AIR));
		LblGet(LBL_VS.SHIP).text = "Vs Ship: " + VsLblEval(info.DamageRatingGet(UNIT_CATEGORY.SHIP));
		LblGet(LBL_VS.STRUCTURE).text = "Vs Structure: " + VsLblEval(info.DamageRatingGet(UNIT_CATEGORY.STRUCTURE));
	}

	/// <summary>
	/// Enum order must match the order of the inspector array.
	/// </summary>
	public tk2dTextMesh LblGet(LBL lblId){
		return mLbls[(int)lblId];
	}

	public tk2dTextMesh LblGet(LBL_VS lblId){
		return mLblsVs[(int)lblId];
	}

	/// <summary>
	/// Zero or negative values show a dash, so a speed of 0 reads "Speed: -". A rate of 1.5 with
	/// the "s" suffix reads "Rate of Fire: 1.5s".
	/// </summary>
	void LblHeadingSet(tk2dTextMesh lbl, string heading, float attrVal, string postHeading = ""){
		string val = attrVal > 0 ? attrVal.ToString() + postHeading : "-";
		lbl.text = heading + val;
	}

	/// <summary>
	/// A rating cast to 5 clamps to 3, the last entry, and a negative one clamps to 0.
	/// </summary>
	string VsLblEval(DMG_RATING rating){
		int index = (int)rating;
		index = Mathf.Clamp(index, 0, VS_RATINGS.Length - 1);
		return VS_RATINGS[index];
	}

	protected override tk2dUIItem[] BtnsGet(){
		return mBtns;
	}
}
