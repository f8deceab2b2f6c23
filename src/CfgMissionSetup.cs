/*
 * Drives a mission editing scene: unit and structure buttons on the HUD panel pick what the
 * defense preview places, and a drop in the input context clears the pick. CfgSave and CfgLoad
 * move the whole mission, including the defense layout from CfgDefenseLayoutSetup, to and from
 * JSON. Pressing any UI item stops input from reaching the game.
 */
using UnityEngine;

using Newtonsoft.Json;

public class CfgMissionSetup : SceneRtsGameBase 
{
	[HeadingCustom("CFG ATTRIBUTES", 15, 2f)]
	[SerializeField]
	CfgMission mCfg;

	[SerializeField]
	[Space(20f)]
	HUDUnitsPanel mUnitPanel;

	CfgDefenseLayoutSetup mLayoutCfg;

	[SerializeField]
	RtsStateDefense mStateDefense = new RtsStateDefense();

	UNITS mUnitSelected = UNITS.NONE;
	STRUCTURES mStructureSelected = STRUCTURES.NONE;

	#region MonoUpdate

	protected override void OnAwake()
	{
		mLayoutCfg = GetComponent<CfgDefenseLayoutSetup>();

		// Passing true includes inactive children, so UI items hidden at startup are hooked as
		// well.
		tk2dUIItem[] uiItems = GetComponentsInChildren<tk2dUIItem>( true );
		foreach ( tk2dUIItem item in uiItems )
		{
			item.OnDown += OnAnyUIComponentDown;;
		}
		mUnitPanel.mOnBtnDown += OnUnitsPanelDown;
		mUnitPanel.mOnBtnDownStruct += OnStructurePanelDown;

        Shader.SetGlobalColor("_GlobalTint", Color.white);
	}

	protected override void OnStart()
	{
		mStateDefense.Init( mRtsUnitFacade );
	}

	protected override void OnUpdate()
	{
		mStateDefense.OnInputProcess( mInputContext );

		// used to drag and drop UNITS;
		switch (mInputContext.curContext)
		{
			case RTSInputContext.DROP:
			{
				mUnitSelected = UNITS.NONE;
				mStructureSelected = STRUCTURES.NONE;
			}
			break;
		}
	}

	#endregion
	
	#region CfgMissionSetup
	
	protected override FACTION OnFactionPreviewEval()
	{
		return FACTION.DEFENSE;
	}

	public override UNITS OnUnitPreviewSelected()
	{
		return mUnitSelected;
	}

	public override STRUCTURES OnStructurePreviewSelected()
	{
		return mStructureSelected;
	}

	public override bool previewShow
	{
		get
		{
			return !mUnitPanel.IsCursorOnPanel();
		}
	}

	#endregion

	public string CfgSave()
	{
		string json = mLayoutCfg.CfgDefenseGetJson();
		// Swapping double quotes for single quotes means the embedded layout is written without
		// escaped quotes.
		mCfg.mDefenseLayoutJson = json.Replace( '"', '\'' );
		return mCfg.JsonSerialize();
	}

	public void CfgLoad(string jsonCfg)
	{
		mCfg = CfgMission.JsonDeserialize( jsonCfg );
		// The layout is read with the mission's own upgrade progress, so mCfg must be loaded
		// first.
		mLayoutCfg.LayoutLoad( mCfg.mDefenseLayoutJson, mCfg.mUpgradeProgress );
	}
	
	void OnUnitsPanelDown(UNITS curUnit)
	{
		mUnitSelected = curUnit;
	}

	void OnStructurePanelDown(STRUCTURES curStruct)
	{
		mStructureSelected = curStruct;
	}
	
	void OnAnyUIComponentDown()
	{
		mPumpInputToGame = false;
	}
}
