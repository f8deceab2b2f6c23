/*
 * A modal window with one upgrade button per unit type and per structure type, showing each type's
 * next-level upgrade cost, or -1 once the type is maxed, plus its lock state. Clicking a button
 * opens the WndUnitUpgradeInfo panel with the type's config and current upgrade level. That
 * panel's upgrade-button events are exposed as OnBtnUpgradeUnit and OnBtnUpgradeStruct. Init
 * indexes the child buttons, seeds each one with its unlock level, subscribes to GlobalDataGame
 * events and fills every cost label; UnInit removes those subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class WndUnitUpgrade : WndModalTransitionBase<WndUnitUpgrade.BTN> {
	public enum BTN
	{
		CLOSE
	}
	#region inspector
	[SerializeField] [EnumArrayMap(typeof(BTN))]
	tk2dUIItem[] mBtns;
	
	[SerializeField] WndUnitUpgradeInfo mUpgradeInfo;

	[SerializeField] tk2dUIItem mBtnUnlockAll;
	#endregion

	#region internal variables
	Dictionary<tk2dUIItem, UNITS> mBtnUnitTypeMap;
	/// <summary>
	/// Allocated at construction, so indexing is valid before Init, though each slot is null until
	/// Init fills it.
	/// </summary>
	BtnUpgradeUnit[]	mBtnUnits = new BtnUpgradeUnit[(int)UNITS.MAX];
	BtnUpgradeStructure[] mBtnStructs = new BtnUpgradeStructure[(int)STRUCTURES.MAX];
	#endregion

	#region methods
	#region business logic
	public event System.Action<UNITS> OnBtnUpgradeUnit
	{
		// Removing before adding means a handler subscribed twice is still attached only once;
		// mUpgradeInfo must be assigned before any subscription.
		add { mUpgradeInfo.mOnBtnUpgradeUnit -= value; mUpgradeInfo.mOnBtnUpgradeUnit += value; }
		remove { mUpgradeInfo.mOnBtnUpgradeUnit -= value; }
	}

	public event System.Action<STRUCTURES> OnBtnUpgradeStruct
	{
		add { mUpgradeInfo.mOnBtnUpgradeStruct -= value; mUpgradeInfo.mOnBtnUpgradeStruct += value; }
		remove { mUpgradeInfo.mOnBtnUpgradeStruct -= value; }
	}

	public void Init()
	{
		GlobalDataGame G = GlobalDataGame.Instance;

		BtnUpgradeUnit[] tmpBtnUnits = GetComponentsInChildren<BtnUpgradeUnit>(true);
		foreach (BtnUpgradeUnit tmp in tmpBtnUnits) {
			int i = (int)tmp.type;
			mBtnUnits[i] = tmp;

			CfgUnitInfo info = G.UnitInfoGet(tmp.type);
			// Each button is given its type's player unlock level as the first argument, with 0 as
			// the second.
			tmp.AttrSet(info.mPlayerLvlUnlock, 0);
			
			tmp.mOnBtnAddClick += UnitAdd;
		}
		
		BtnUpgradeStructure[] tmpBtnStructs = GetComponentsInChildren<BtnUpgradeStructure>(true);
		foreach (BtnUpgradeStructure tmp in tmpBtnStructs) {
			int i = (int)tmp.type;
			mBtnStructs[i] = tmp;

			CfgUnitInfo info = G.StructureInfoGet(tmp.type);
			tmp.AttrSet(info.mPlayerLvlUnlock, 0);
			
			tmp.mOnBtnAddClick += StructureAdd;
		}
		
		
		G.mOnUpgradeUpdateUnit += CostSet;
		G.mOnUpgradeUpdateStruct += CostSet;
		G.mOnVictoryPtsUpdate += OnVpUpdate;
		
		// Runs last so the labels are correct as soon as Init returns.
		CostRefresh();
	}
	
	public void UnInit()
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		if (G != null) {
			G.mOnUpgradeUpdateUnit -= CostSet;
			G.mOnUpgradeUpdateStruct -= CostSet;
			G.mOnVictoryPtsUpdate -= OnVpUpdate;
		}
	}
	
	public void CostRefresh()
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		foreach (BtnUpgradeUnit tmp in mBtnUnits)
		{
			if (tmp == null) continue;
			bool isMaxed;
			UnitAttr attr = G.MyUnitAttrNxt(tmp.type, out isMaxed);
			// Once a type is maxed the label shows -1, which is green whenever victoryPts is zero
			// or more.
			int cost = !isMaxed ? attr.mUpgradeCost : -1; 
			LblCostSet(tmp, cost);
		}
		
		foreach (BtnUpgradeStructure tmp in mBtnStructs)
		{
			if (tmp == null) continue;
			bool isMaxed;
			UnitAttr attr = G.MyStructureAttrNxt(tmp.type, out isMaxed);
			int cost = !isMaxed ? attr.mUpgradeCost : -1; 
			LblCostSet(tmp, cost);
		}
	}
	
	void CostSet(UNITS unit, int unitLvl)
	{
		GlobalDataGame G = GlobalDataGame.Instance;

		BtnUpgradeUnit btn = mBtnUnits[(int)unit];
		// The cost shown is the upgrade cost of level unitLvl + 1. For example, level 3 shows the
		// cost of level 4; past the last level it is -1, as in CostRefresh.
		bool isMaxed;
		UnitAttr attr = G.UnitAttrLvlGet(unit, unitLvl + 1, out isMaxed);
		int cost = !isMaxed ? attr.mUpgradeCost : -1;
		LblCostSet(btn, cost);
	}

	/// <summary>
	/// Mirrors the unit overload: the label shows the cost of level unitLvl + 1, or -1 past the
	/// last level.
	/// </summary>
	void CostSet(STRUCTURES curStruct, int unitLvl)
	{
		GlobalDataGame G = GlobalDataGame.Instance;

		var btn = mBtnStructs[(int)curStruct];
		bool isMaxed;
		var attr = G.StructureAttrLvlGet(curStruct, unitLvl + 1, out isMaxed);
		int cost = !isMaxed ? attr.mUpgradeCost : -1;
		LblCostSet(btn, cost);
	}

	/// <summary>
	/// This version has no null check; callers must pass an existing button.
	/// </summary>
	void LblCostSet<T>(BtnUpgrade<T> curBtn, int cost)
	{
		Color col = (GlobalDataGame.Instance.victoryPts >= cost) ? Color.green : Color.red;
		
		curBtn.lblCost = cost;
		curBtn.lblCostColor = col;
	}
	/// <summary>
	/// Runs a full refresh because every label's color depends on victoryPts.
	/// </summary>
	void OnVpUpdate(int curVp)
	{
		CostRefresh();
	}

	/// <summary>
	/// Unlike the training window, updateMat has no default value here.
	/// </summary>
	public void UnitLockSet(UNITS curUnit, bool isLocked, bool updateMat)
	{
		BtnUpgradeUnit btn = mBtnUnits[(int)curUnit];
		if (btn != null) {
			btn.isLocked = isLocked;
			if (updateMat) {
				UiItmAdd(btn.gameObject);
			}
		}
	}

	public void UnitLockSet(STRUCTURES curStruct, bool isLocked, bool updateMat)
	{
		var btn = mBtnStructs[(int)curStruct];
		if (btn != null) {
			btn.isLocked = isLocked;
			if (updateMat) {
				UiItmAdd(btn.gameObject);
			}
		}
	}

	public void UnitAllLockEval(PlayerInfo info, bool updateMat = false)
	{
		GlobalDataGame G = GlobalDataGame.Instance;

		for (int i = 0; i < (int)UNITS.MAX; ++i)
		{
			UNITS unitType = (UNITS)i;
			CfgUnitInfo unitInfo = G.UnitInfoGet(unitType);
			// Same rule as in the training window: the button is locked while the player's level
			// is below the type's unlock level.
			bool lockIt = info.level < unitInfo.mPlayerLvlUnlock;
			UnitLockSet(unitType, lockIt, updateMat);
		}
		for (int i = 0; i < (int)STRUCTURES.MAX; ++i)
		{
			STRUCTURES unitType = (STRUCTURES)i;
			CfgUnitInfo unitInfo = G.StructureInfoGet(unitType);
			bool lockIt = info.level < unitInfo.mPlayerLvlUnlock;
			UnitLockSet(unitType, lockIt, updateMat);
		}
	}
	#endregion
	#region events
	#region incoming
	/// <summary>
	/// Handles a button click by opening the info panel at the type's current level from
	/// cfgMyUpgradeProgress.
	/// </summary>
	void UnitAdd(UNITS curUnit)
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		int unitLvl = G.cfgMyUpgradeProgress.UpgradeLvlCurGet(curUnit);
		CfgUnitInfo cfgUnitInfo = G.UnitInfoGet(curUnit);
		mUpgradeInfo.WndOpen(curUnit, cfgUnitInfo, unitLvl);
	}

	void StructureAdd(STRUCTURES structure)
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		int unitLvl = G.cfgMyUpgradeProgress.UpgradeLvlCurGet(structure);
		CfgUnitInfo cfgUnitInfo = G.StructureInfoGet(structure);
		mUpgradeInfo.WndOpen(structure, cfgUnitInfo, unitLvl);
	}
	#endregion
	#endregion

	#region mono
	protected override void OnAwake()
	{
	}
	
	
	#endregion

	/// <summary>
	/// Supplies the inspector-mapped BTN buttons to the base class.
	/// </summary>
	protected override tk2dUIItem[] BtnsGet()
	{
		return mBtns;
	}
	#endregion
}
