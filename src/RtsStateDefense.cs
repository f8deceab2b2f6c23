using UnityEngine;
using System;

/// <summary>
/// Edits the defense layout around the selection: the info panel (info, remove, rotate left and
/// right) and the stance panel follow the selected unit or structure, the info windows open from it,
/// and a removed unit or structure is stored back.
/// </summary>
[Serializable]
public class RtsStateDefense
{
	// serialized members
	[SerializeField]
	private PanelUnitInfo mPanelUnitInfo;
	[SerializeField]
	private PanelStance mPanelStance;
	[SerializeField]
	private WndUnitInfo mWndUnitInfo;
	[SerializeField]
	private WndHQInfo mWndHQInfo;
	/// <summary>
	/// Degrees per second while a rotate button is held.
	/// </summary>
	[SerializeField]
	private float mRotateSpd = 90f;

	// private members
	private RtsUnitFacade mRtsUnitFacade;

	private UnitBase mUnitSelected;
	private UnitStructure mStructureSelected;

	/// <summary>
	/// While set, the info panel sits mPanelAnchorOffsetY below this UI transform instead of over the
	/// selection.
	/// </summary>
	private Transform mPanelAnchor;
	private float mPanelAnchorOffsetY;

	public event Action<UnitBase> mOnUnitStore;
	public event Action<UnitStructure> mOnStructureStore;
	public event Action<UnitStructure> mOnStructureSelected;
	public event Action<UnitBehaviourDefend.STANCE> OnStanceSelected;

	// public functions
	public void Init(RtsUnitFacade rtsUnitFacade)
	{
		mRtsUnitFacade = rtsUnitFacade;

		mRtsUnitFacade.OnUnitDefenseSelected += OnUnitSelected;
		mRtsUnitFacade.OnStructureSelected += OnStructSelected;

		mPanelUnitInfo.OnBtnInfoClicked += OnBtnInfo;
		mPanelUnitInfo.OnBtnRemoveClicked += OnBtnRemove;
		// Clockwise for the left button, as the tutorial tells it.
		mPanelUnitInfo.mOnBtnRotateL += delegate { mRtsUnitFacade.UnitRotate(mRotateSpd * Time.deltaTime); };
		mPanelUnitInfo.mOnBtnRotateR += delegate { mRtsUnitFacade.UnitRotate(-mRotateSpd * Time.deltaTime); };

		mPanelStance.mOnStanceSelected += OnStanceSelect;
	}

	public void OnInputProcess(InputContext<RTSInputContext> inputContext)
	{
		if(mPanelAnchor != null)
		{
			Transform panel = mPanelUnitInfo.transform;
			panel.position = new Vector3(mPanelAnchor.position.x, mPanelAnchor.position.y + mPanelAnchorOffsetY, panel.position.z);
		}
	}

	public void UnitInfoShow(UNITS unit)
	{
		GlobalDataGame gData = GlobalDataGame.Instance;
		mWndUnitInfo.WndOpen();
		mWndUnitInfo.AttrSet(unit, gData.UnitInfoGet(unit), gData.cfgMyUpgradeProgress.UpgradeLvlCurGet(unit));
	}

	/// <summary>
	/// The HQ opens the HQ info window, other structures the unit info window.
	/// </summary>
	public void StructureInfoShow(STRUCTURES structure)
	{
		GlobalDataGame gData = GlobalDataGame.Instance;
		int lvl = gData.cfgMyUpgradeProgress.UpgradeLvlCurGet(structure);
		if(structure == STRUCTURES.HQ)
		{
			mWndHQInfo.WndOpen();
			mWndHQInfo.AttrSet(gData.StructureInfoGet(structure), lvl);
			return;
		}
		mWndUnitInfo.WndOpen();
		mWndUnitInfo.AttrSet(structure, gData.StructureInfoGet(structure), lvl);
	}

	/// <summary>
	/// Keeps the info panel offsetY below target (a UI object) for as long as the HQ stays selected,
	/// with no remove button: the HQ cannot be stored.
	/// </summary>
	public void PanelInfoHqSetup(Transform target, float offsetY)
	{
		mPanelUnitInfo.TargetSet(null);
		mPanelUnitInfo.gameObject.SetActive(true);
		mPanelUnitInfo.btnRemove.gameObject.SetActive(false);
		mPanelAnchor = target;
		mPanelAnchorOffsetY = offsetY;
	}

	// private functions
	private void PanelsSet(Transform target, bool showStance)
	{
		// Leaving the HQ's panel gives the remove button back.
		if(mPanelAnchor != null)
			mPanelUnitInfo.btnRemove.gameObject.SetActive(true);
		mPanelAnchor = null;
		mPanelUnitInfo.TargetSet(target);
		mPanelStance.TargetSet(showStance ? target : null);
	}

	private void OnUnitSelected(UnitBase unit)
	{
		mUnitSelected = unit;
		if(unit == null)
		{
			PanelsSet(null, false);
			return;
		}
		mStructureSelected = null;
		PanelsSet(unit.transform, true);
		mPanelStance.stanceIdx = (int)unit.GetComponent<UnitBehaviourDefend>().stance;
	}

	private void OnStructSelected(UnitStructure structure)
	{
		mStructureSelected = structure;
		PanelsSet(structure == null ? null : structure.transform, false);

		if(structure != null && mOnStructureSelected != null)
			mOnStructureSelected(structure);
	}

	private void OnBtnInfo()
	{
		if(mUnitSelected != null)
			UnitInfoShow(mUnitSelected.unitType);
		else if(mStructureSelected != null)
			StructureInfoShow(mStructureSelected.type);
	}

	/// <summary>
	/// Takes the selection off the island; the listeners give its slot back and save the layout.
	/// </summary>
	private void OnBtnRemove()
	{
		UnitBase unit = mUnitSelected;
		UnitStructure structure = mStructureSelected;

		mRtsUnitFacade.ClearSelectedUnits();
		OnStructSelected(null);

		if(unit != null)
		{
			unit.RTSObjDestroy(true);
			if(mOnUnitStore != null)
				mOnUnitStore(unit);
		}
		else if(structure != null)
		{
			structure.RTSObjDestroy(true);
			if(mOnStructureStore != null)
				mOnStructureStore(structure);
		}
	}

	private void OnStanceSelect(UnitBehaviourDefend.STANCE stance)
	{
		UnitBehaviourDefend ubd = mUnitSelected != null ? mUnitSelected.GetComponent<UnitBehaviourDefend>() : null;
		// Showing a unit's own stance on selection is not a choice.
		if(ubd == null || ubd.stance == stance)
			return;

		ubd.stance = stance;
		if(OnStanceSelected != null)
			OnStanceSelected(stance);
	}
}
