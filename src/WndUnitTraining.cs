/*
 * A modal window with one training button per unit type and per structure type, showing each
 * type's cost, count and lock state. Init gathers the child buttons into arrays indexed by enum
 * value, relays their add, info and remove clicks through this window's public events, and
 * subscribes to GlobalDataGame upgrade, victory-point and structure-deploy events. UnInit removes
 * those GlobalDataGame subscriptions. Cost labels turn green when victoryPts covers the cost and
 * red otherwise. The button arrays are created only in Init, so it must run before the other
 * public methods.
 */
using UnityEngine;

public class WndUnitTraining : WndModalTransitionBase<WndUnitTraining.BTN> {
	public enum BTN
	{
		CLOSE
	}
	#region inspector
	/// <summary>
	/// One inspector entry per BTN value, handed to the base class through BtnsGet.
	/// </summary>
	[SerializeField] [EnumArrayMap(typeof(BTN))]
	tk2dUIItem[] mBtns;

	[SerializeField] tk2dTextMesh mLblCapacity;
	
	[SerializeField] tk2dUIItem mBtnUnlockAll;
	#endregion
	
	#region internal variables
	/// <summary>
	/// Indexed by the integer value of each button's unitType; a slot stays null when no child
	/// button has that type.
	/// </summary>
	BtnTrainUnit[] mBtnUnits;
	BtnTrainStructure[] mBtnStructures;
	#endregion

	#region methods
	#region business logic
	public void LblCapacitySet(int curSpace, int capacity)
	{
		mLblCapacity.text = "Capacity: " + curSpace.StrNumberFormat() + "/" + capacity.StrNumberFormat();
	}

	/// <summary>
	/// There is no bounds or null check, so a type with no button returns null.
	/// </summary>
	public BtnTrainUnit BtnUnitGet(UNITS unit)
	{
		return mBtnUnits[(int)unit];
	}

	/// <summary>
	/// Shows the training cost (mUnitCost) at the player's current level for each type; empty slots
	/// are skipped.
	/// </summary>
	public void CostRefresh()
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		foreach (BtnTrainUnit tmp in mBtnUnits) {
			if (tmp == null) continue;
			int myCost = G.MyUnitAttrCur(tmp.unitType).mUnitCost;
			LblCostSet(tmp, myCost);
		}
		foreach (BtnTrainStructure tmp in mBtnStructures) {
			if (tmp == null) continue;
			int myCost = G.MyStructureAttrCur(tmp.unitType).mUnitCost;
			LblCostSet(tmp, myCost);
			
		}
	}
	
	/// <summary>
	/// Handler for G.mOnUpgradeUpdateUnit: it reads the cost at the level the event reports, not
	/// the stored current level.
	/// </summary>
	void CostSet(UNITS unit, int unitLvl)
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		BtnTrainUnit btn = mBtnUnits[(int)unit];
		
		UnitAttr attr = G.UnitAttrLvlGet(unit, unitLvl);
		int cost = attr.mUnitCost;
		LblCostSet(btn, cost);
	}

	void CostSet(STRUCTURES curStruct, int unitLvl)
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		var btn = mBtnStructures[(int)curStruct];
		
		var attr = G.StructureAttrLvlGet(curStruct, unitLvl);
		int cost = attr.mUnitCost;
		LblCostSet(btn, cost);
	}

	/// <summary>
	/// Every label is recomputed because each label's color depends on victoryPts, which this event
	/// reports as changed.
	/// </summary>
	public void OnVpUpdate(int curVp)
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		foreach (BtnTrainUnit tmp in mBtnUnits) {
			if (tmp == null) continue;
			int myCost = G.MyUnitAttrCur(tmp.unitType).mUnitCost;
			LblCostSet(tmp, myCost);
		}
		foreach (BtnTrainStructure tmp in mBtnStructures) {
			if (tmp == null) continue;
			int myCost = G.MyStructureAttrCur(tmp.unitType).mUnitCost;
			LblCostSet(tmp, myCost);
			
		}
	}
	
	public void UnitAllLockEval(PlayerInfo playerInfo, bool updateMat = false)
	{
		GlobalDataGame G = GlobalDataGame.Instance;

		// The bounds UNITS.MAX and STRUCTURES.MAX must match the array sizes allocated in Init.
		for (int i = 0; i < (int)UNITS.MAX; ++i)
		{
			UNITS unitType = (UNITS)i;
			CfgUnitInfo info = G.UnitInfoGet(unitType);
			// A player at level 4 with an unlock level of 5 gets a locked button; at level 5 the
			// button unlocks.
			bool lockIt = playerInfo.level < info.mPlayerLvlUnlock;
			UnitLockSet(unitType, lockIt, updateMat);
		}
		for (int i = 0; i < (int)STRUCTURES.MAX; ++i)
		{
			STRUCTURES unitType = (STRUCTURES)i;
			CfgUnitInfo info = G.StructureInfoGet(unitType);
			bool lockIt = playerInfo.level < info.mPlayerLvlUnlock;
			UnitLockSet(unitType, lockIt, updateMat);
		}
	}
	
	/// <summary>
	/// Null slots are ignored, so updates for types without a button are dropped.
	/// </summary>
	public void UnitCountSet(UNITS curUnit, int count)
	{
		BtnTrainUnit btn = mBtnUnits[(int)curUnit];
		if (btn != null) {
			btn.lblCount = count;
		}
	}
	
	/// <summary>
	/// With updateMat set, the button's GameObject is passed to the base class's UiItmAdd.
	/// </summary>
	public void UnitLockSet(UNITS curUnit, bool isLocked, bool updateMat = false)
	{
		BtnTrainUnit btn = mBtnUnits[(int)curUnit];
		if (btn != null) {
			btn.isLocked = isLocked;
			if (updateMat) {
				UiItmAdd(btn.gameObject);
			}
		}
	}
	
	public void StructureCountSet(STRUCTURES curStruct, int count)
	{
		BtnTrainStructure btn = mBtnStructures[(int)curStruct];
		if (btn != null) {
			btn.lblCount = count;
		}
	}
	
	public void UnitLockSet(STRUCTURES curStruct, bool isLocked, bool updateMat = false)
	{
		BtnTrainStructure btn = mBtnStructures[(int)curStruct];
		if (btn != null) {
			btn.isLocked = isLocked;
			if (updateMat) {
				UiItmAdd(btn.gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Generic over BtnTrain&lt;T&gt; so unit and structure buttons share one path. With victoryPts
	/// 100, a cost of 100 is green and a cost of 101 is red.
	/// </summary>
	void LblCostSet<T>(BtnTrain<T> curBtn, int cost)
	{
		if (curBtn == null) return;

		Color col = (GlobalDataGame.Instance.victoryPts >= cost) ? Color.green : Color.red;

		curBtn.lblCost = cost;
		curBtn.lblCostColor = col;
	}
	#endregion
	#region events
	#region outgoing
	/// <summary>
	/// Raised when a child train button is clicked; the private raisers below do nothing when no
	/// handler is attached.
	/// </summary>
	public event System.Action<UNITS> mOnUnitInfo;
	public event System.Action<UNITS> mOnUnitAdd;
	public event System.Action<UNITS> mOnUnitRemove;
	
	void UnitInfoShow(UNITS curUnit)
	{
		if (mOnUnitInfo != null) {
			mOnUnitInfo(curUnit);
		}
	}
	void UnitAdd(UNITS curUnit)
	{
		if (mOnUnitAdd != null) {
			mOnUnitAdd(curUnit);
		}
	}
	void UnitRemove(UNITS curUnit)
	{
		if (mOnUnitRemove != null) {
			mOnUnitRemove(curUnit);
		}
	}


	public event System.Action<STRUCTURES> mOnStructInfo;
	public event System.Action<STRUCTURES> mOnStructAdd;
	public event System.Action<STRUCTURES> mOnStructRemove;
	
	void StructureInfoShow(STRUCTURES curStruct)
	{
		if (mOnStructInfo != null) {
			mOnStructInfo(curStruct);
		}
	}
	void StructureAdd(STRUCTURES curStruct)
	{
		if (mOnStructAdd != null) {
			mOnStructAdd(curStruct);
		}
	}
	void StructureRemove(STRUCTURES curStruct)
	{
		if (mOnStructRemove != null) {
			mOnStructRemove(curStruct);
		}
	}
	#endregion
	#endregion

	#region mono
	protected override void OnAwake()
	{
	}
	
	public void Init()
	{
		// A button whose unitType is MAX or higher would throw here. With two buttons of the same
		// type, the later one takes the slot, but both stay wired to the events. Passing true to
		// GetComponentsInChildren also includes inactive children.
		mBtnUnits = new BtnTrainUnit[(int)UNITS.MAX];
		BtnTrainUnit[] tmpUnit = GetComponentsInChildren<BtnTrainUnit>(true);
		foreach (BtnTrainUnit tmp in tmpUnit) {
			int i = (int)tmp.unitType;
			mBtnUnits[i] = tmp;
			tmp.mOnBtnAddClick += UnitAdd;
			tmp.mOnBtnInfoClick += UnitInfoShow;
			tmp.mOnBtnRemoveClick += UnitRemove;
		}
		mBtnStructures = new BtnTrainStructure[(int)STRUCTURES.MAX];
		BtnTrainStructure[] tmpStruct = GetComponentsInChildren<BtnTrainStructure>(true);
		foreach (BtnTrainStructure tmp in tmpStruct) {
			int i = (int)tmp.unitType;
			mBtnStructures[i] = tmp;
			tmp.mOnBtnAddClick += StructureAdd;
			tmp.mOnBtnInfoClick += StructureInfoShow;
			tmp.mOnBtnRemoveClick += StructureRemove;
		}
		
		GlobalDataGame G = GlobalDataGame.Instance;

		// Both CostSet overloads subscribe here; each delegate type selects the matching overload.
		G.mOnUpgradeUpdateUnit += CostSet;
		G.mOnUpgradeUpdateStruct += CostSet;
		G.mOnVictoryPtsUpdate += OnVpUpdate;

		// Structure counts follow deploy updates from GlobalDataGame.
		G.OnStructureDeployUpdDef += StructureCountSet;
	}
	
	public void UnInit()
	{
		GlobalDataGame G = GlobalDataGame.Instance;
		
		// Unsubscribing is skipped when Instance returns null.
		if (G != null) {
			G.mOnUpgradeUpdateUnit -= CostSet;
			G.mOnUpgradeUpdateStruct -= CostSet;
			G.mOnVictoryPtsUpdate -= OnVpUpdate;

			G.OnStructureDeployUpdDef -= StructureCountSet;
		}
	}
	#endregion

	protected override tk2dUIItem[] BtnsGet()
	{
		return mBtns;
	}
	#endregion
}
