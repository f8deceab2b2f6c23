/*
 * Shows upgrade details for a unit or a structure on the attached WndUnitInfo window. Each WndOpen
 * overload runs WndSetup, lets WndUnitInfo.AttrSet fill the base attribute labels, then has
 * ContentUpdate append the increases and the upgrade price, and finally records which kind is
 * current. The upgrade button handler is wired once, lazily, on the first open. On click, victory
 * points are checked against the cost cached at setup, the matching event is raised and the window
 * closes.
 */
using UnityEngine;

[RequireComponent(typeof(WndUnitInfo))]
public class WndUnitUpgradeInfo : MonoBehaviour {

	[SerializeField] tk2dTextMesh mLblUpgrade; 
	[SerializeField] tk2dUIItem mIconVP;

	public event System.Action<UNITS>		mOnBtnUpgradeUnit;
	public event System.Action<STRUCTURES>	mOnBtnUpgradeStruct;

	WndUnitInfo mWndUnitInfo;
	UNITS mUnitCur = UNITS.NONE;
	STRUCTURES mStructureCur = STRUCTURES.NONE;
	/// <summary>
	/// Upgrade cost of the next level, cached by WndSetup and read by ContentUpdate and
	/// OnBtnUpgrade.
	/// </summary>
	int mCurCost;


	// Use this for initialization
	void Init () {
		mWndUnitInfo = GetComponent<WndUnitInfo>();
		mWndUnitInfo.BtnGet(WndUnitInfo.BTN.UPGRADE).OnClick += OnBtnUpgrade;
	}

	public void WndOpen (UNITS unitType, CfgUnitInfo info, int lvl) {
		WndSetup(info, lvl);

		mWndUnitInfo.AttrSet(unitType, info, lvl);

		ContentUpdate(info, lvl);

		mUnitCur = unitType;
		mStructureCur = STRUCTURES.NONE;
	}

	public void WndOpen (STRUCTURES structure, CfgUnitInfo info, int lvl) {
		WndSetup(info, lvl);

		mWndUnitInfo.AttrSet(structure, info, lvl);

		ContentUpdate(info, lvl);

		mStructureCur = structure;
		mUnitCur = UNITS.NONE;
	}

	void WndSetup(CfgUnitInfo info, int lvl) {
		if(mWndUnitInfo == null) {
			Init();
		}

		mWndUnitInfo.BtnGet(WndUnitInfo.BTN.UPGRADE).gameObject.SetActive(false);

		mWndUnitInfo.WndOpen();

		// Set before ContentUpdate runs, because ContentUpdate colours the price by comparing
		// victory points with this value.
		mCurCost = info.AttrLvlGet(lvl+1).mUpgradeCost;

		mWndUnitInfo.BtnGet(WndUnitInfo.BTN.UPGRADE).gameObject.SetActive(true);
		
		mWndUnitInfo.LblGet(WndUnitInfo.LBL.DESCRIPTION).gameObject.SetActive(false);
	}

	void OnBtnUpgrade() {
		GlobalDataGame dataGame = GlobalDataGame.Instance;

		if(dataGame.victoryPts >= mCurCost)
		{
			// The unit event is tried first, and each WndOpen resets the other kind to NONE. If no
			// listener matches, the window still closes.
			if(mOnBtnUpgradeUnit != null && mUnitCur != UNITS.NONE)
			{
				mOnBtnUpgradeUnit(mUnitCur);
			}
			else if(mOnBtnUpgradeStruct != null && mStructureCur != STRUCTURES.NONE)
			{
				mOnBtnUpgradeStruct(mStructureCur);
			}

			mWndUnitInfo.WndClose();
		}
		else {
			// The window stays open when points fall short.
			Notifier.Instance.Show("Not enough Victory Points!", Color.red);
		}
	}


	void ContentUpdate(CfgUnitInfo info, int unitLvl) {

		// nextLvl is taken before clamping. With level 5 and max 3, the title says max level, the
		// label shows "Level 3" and attrNext is read for level 6.
		int nextLvl = unitLvl+1;
		bool isMaxLvl = false;
		if(unitLvl >= info.upgradeLvlMax) {
			unitLvl = info.upgradeLvlMax;
			isMaxLvl = true;
		}

		WndUnitInfo wnd = mWndUnitInfo;

		string title = isMaxLvl ? "Unit at Max Level" : ("Upgrade to Level "+nextLvl);
		
		wnd.LblGet(WndUnitInfo.LBL.TITLE).text = title;
		wnd.LblGet(WndUnitInfo.LBL.LVL).text = "Level "+unitLvl;

		UnitAttr attrCur = info.AttrLvlGet(unitLvl);
		UnitAttr attrNext = info.AttrLvlGet(nextLvl);

		string strInc = "^c0f0f +";

		string strHpInc = string.Empty;
		if(isMaxLvl == false) {
			strHpInc = strInc+((attrNext.mHP - attrCur.mHP));
		}

		int dmgShotInc = attrNext.mDmgPerShot - attrCur.mDmgPerShot;
		string strDmgInc = string.Empty;
		if(isMaxLvl == false && dmgShotInc > 0) {
			strDmgInc = strInc+dmgShotInc;
		}

		string strDmgSecInc = string.Empty;
		if(isMaxLvl == false && info.mRateOfFire > 0f) {
			// Per-shot damage gain divided by rate of fire. For example, +6 at rate 2 shows +3. A
			// rate of zero skips the division.
			strDmgSecInc = strInc+Util.RoundTo1Decimal(dmgShotInc/info.mRateOfFire);
		}

		string strCostInc = string.Empty;
		if(isMaxLvl == false) {
			strCostInc = strInc+(attrNext.mUnitCost - attrCur.mUnitCost);
		}


		// These strings are appended to the text AttrSet wrote, so AttrSet must run first.
		wnd.LblGet(WndUnitInfo.LBL.HP).text += strHpInc;
		wnd.LblGet(WndUnitInfo.LBL.DMG_SEC).text += strDmgSecInc;
		wnd.LblGet(WndUnitInfo.LBL.DMG).text += strDmgInc;
		wnd.LblGet(WndUnitInfo.LBL.COST).text += strCostInc;


		tk2dUIItem tkuiItem = mWndUnitInfo.BtnGet(WndUnitInfo.BTN.UPGRADE);
		if(isMaxLvl == false)
		{
			GlobalDataGame dataGame = GlobalDataGame.Instance;
			Color itemColor = dataGame.victoryPts >= mCurCost ? Color.green : Color.red;

			mLblUpgrade.text = Util.StrNumberFormat(attrNext.mUpgradeCost);
			float width = mLblUpgrade.GetEstimatedMeshBoundsForString(mLblUpgrade.text).size.x;
			float gap = 0.16f;
			// Centres the price and the icon as a pair. With width 0.4 and gap 0.16, halfWidth is
			// 0.28, the label sits at -0.28 and the icon at 0.20.
			float halfWidth = (width+gap) *0.5f;
			mLblUpgrade.transform.localPosition = new Vector3(-halfWidth, -0.056f, -0.01f);
			mIconVP.transform.localPosition = mLblUpgrade.transform.localPosition + new Vector3(width+gap*0.5f, 0f, 0f);

			mLblUpgrade.color = itemColor;
			tkuiItem.gameObject.SetActive(true);
			
			mWndUnitInfo.UiItmAdd(tkuiItem.gameObject);
			wnd.LblGet(WndUnitInfo.LBL.DESCRIPTION).gameObject.SetActive(false);
		}
		else {
			tkuiItem.gameObject.SetActive(false);
			wnd.LblGet(WndUnitInfo.LBL.DESCRIPTION).gameObject.SetActive(true);
		}
	}

}
