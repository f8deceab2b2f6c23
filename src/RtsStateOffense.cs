/*
 * Tracks the offense side's deployments and losses for one round, and drives the F15/F16 air
 * strike aiming from player input. Init takes the unit facade from the scene state and subscribes
 * to air strike completion. When a deployment config is given, it also subscribes to air strike
 * engage and destroy, and to unit create and destroy. Those handlers update the per-type and total
 * counters, then raise mOnUnitDeployed or mOnUnitDestroyed with the new remaining counts.
 * OnInputProcess switches between picking an air strike and aiming it, with mIsAirStrikeMode
 * holding which phase is active. Init must run before any other member, since every counter query
 * reads the config.
 */
using UnityEngine;
using System;

public class RtsStateOffense
{
	// public members
	// private members
	private SceneRtsGameBase mRtsStateBase;
	
	private RtsUnitFacade mRtsUnitFacade;
	
	/// <summary>
	/// Indexed by the UNITS enum value, one entry per unit type; a larger value throws out of range.
	/// </summary>
	private int[] mUnitDeployed = new int[(int)UNITS.MAX];
	/// <summary>
	/// Per-type count of offense losses, indexed like mUnitDeployed. It covers units destroyed with
	/// no hit points left and air strike jets shot down.
	/// </summary>
	private int[] mUnitCasualty = new int[(int)UNITS.MAX];
	
	/// <summary>
	/// The air strike chosen on the last drag begin. It is only used while mIsAirStrikeMode is
	/// true.
	/// </summary>
	private UnitAirStrike mAirStrikeCur;
	
	private bool mIsAirStrikeMode;
	
	private int mTotalCasualty;
	private int mTotalDeployed;
	/// <summary>
	/// Number of air strikes that reported done. unitRemaining subtracts it together with
	/// casualties.
	/// </summary>
	private int mTotalAirStrikes;
	
	private CfgUnitDeployInfo mCfgDeployOffense;
	
	public event Action<UNITS, int> mOnUnitDeployed;
	public event Action<int> mOnUnitDestroyed;
	
	// public properties
	public int[] unitDeployed
	{
		get { return mUnitDeployed; }
	}
	
	public int[] unitCasualty
	{
		get { return mUnitCasualty; }
	}
	
	public int unitRemaining
	{
		// Units deployed but still alive count as remaining. For example, a config total of 10
		// with 3 casualties and 2 finished strikes gives 5.
		get { return mCfgDeployOffense.UnitTotalGet() - mTotalCasualty - mTotalAirStrikes; }
	}
	
	public bool hasUnitRemaining
	{
		get 
		{ 
			// Returns false only when every configured unit has been deployed and none remain. For
			// example, with a total of 10, 10 deployed, 8 casualties and 2 finished strikes, it
			// returns false; with only 9 deployed it returns true whatever the losses.
			bool isAllDeployed = mTotalDeployed == mCfgDeployOffense.UnitTotalGet();
			
			Debug.Log("ALL DEPLOYED:" + isAllDeployed + " REMAINING:" + unitRemaining);
			
			if(isAllDeployed && unitRemaining <=0)
				return false;
			
			return true;	
		}
	}
	
	// public functions
	public void Init(SceneRtsGameBase stateBase, CfgUnitDeployInfo unitCfgDeployOffense)
	{
		mRtsStateBase = stateBase;
		
		mRtsUnitFacade = mRtsStateBase.rtsUnitFacade;
		
		// air strike done.
		mRtsUnitFacade.airStrikeF15.mOnAirStrikeDone += OnAirStrikeDone;
		mRtsUnitFacade.airStrikeF16.mOnAirStrikeDone += OnAirStrikeDone;
		
		// Without a config, only the done handlers are attached, so no deployments or casualties
		// are counted.
		if(unitCfgDeployOffense != null)
		{
			mCfgDeployOffense = unitCfgDeployOffense;
			// air strike engage.
			mRtsUnitFacade.airStrikeF15.mOnAirStrikeEngage += OnAirStrikeEngage;
			mRtsUnitFacade.airStrikeF16.mOnAirStrikeEngage += OnAirStrikeEngage;
			
			mRtsUnitFacade.airStrikeF15.mOnAirStrikeDestroyed += OnAirStrikeDestroyed;
			mRtsUnitFacade.airStrikeF16.mOnAirStrikeDestroyed += OnAirStrikeDestroyed;
			
			// unit created, destroyed
			mRtsUnitFacade.OnUnitCreated += OnUnitCreated;
			mRtsUnitFacade.OnUnitDestroyed += OnUnitDestroyed;
		}
	}
	
	public void UnInit()
	{
		mRtsUnitFacade.OnUnitCreated -= OnUnitCreated;
		mRtsUnitFacade.OnUnitDestroyed -= OnUnitDestroyed;
	}
	
	public void OnInputProcess(InputContext<RTSInputContext> inputContext)
	{
		// The first phase waits for a drag to begin on an air unit. The second phase aims the
		// strike until a drop or select ends it.
		if(!mIsAirStrikeMode)
		{
			// airstrike evaluation
			OnInputProcessAirStrikeEval(inputContext);
		}
		else
		{
			OnInputProcessAirStrike(inputContext);
		}
	}
	
	public void UnitDeployCasualtyApply()
	{
		for(int i=0; i < (int)UNITS.MAX; i++)
		{
			// Writes each type's losses back into the config as a negative delta; for example, 1
			// tank lost updates the tank count by -1. Each call subtracts the full tallies again.
			mCfgDeployOffense.UnitCountUpdate((UNITS)i, -mUnitCasualty[i]);
		}
	}
	
	public int UnitRemainingGet(UNITS curUnit)
	{
		int iIdx = (int)curUnit;
		
		// Casualties play no part in this value; for example, 5 configured and 2 deployed gives 3.
		return mCfgDeployOffense.UnitCountGet(curUnit) - mUnitDeployed[iIdx];
	}
	
	// private functions
	private void UnitDeployedUpdate(UNITS curUnit)
	{
		int iIdx = (int)curUnit;
		
		// Both counters are raised before reading the remaining count, so the event carries the
		// value after this deployment.
		mUnitDeployed[iIdx] += 1;
		mTotalDeployed += 1;
		
		int remaining = UnitRemainingGet(curUnit);
		
		if(mOnUnitDeployed != null)	
			mOnUnitDeployed(curUnit, remaining);
	}
	
	private void OnUnitCreated(UnitBase curUnit)
	{
		if(curUnit.faction != FACTION.OFFENSE)
			return;
		
		UnitDeployedUpdate(curUnit.unitType);
	}
	
	void OnUnitDestroyed(UnitBase unit)
	{
		if(unit.faction != FACTION.OFFENSE)
			return;
		
		// Only units whose hit points reached zero count as casualties; offense units destroyed
		// with hit points left are not counted.
		if(unit.hitPoints <= 0)
		{
			UnitCasualtyEval(unit.unitType);
		}
	}
	
	private void UnitCasualtyEval(UNITS unitType)
	{
		MonoBehaviour.print("CASUALTY:" + unitType);
		mUnitCasualty[(int)unitType] += 1;
		mTotalCasualty += 1;
		
		if(mOnUnitDestroyed != null)	
			mOnUnitDestroyed(unitRemaining);
	}
	
	private void OnInputProcessAirStrikeEval(InputContext<RTSInputContext> inputContext)
	{
		RTSInputContext eContext = inputContext.curContext;
		if(eContext != RTSInputContext.DRAG_BEGIN)
			return;
		
		UNITS unitOffense = mRtsStateBase.OnUnitPreviewSelected();
		
		if(unitOffense == UNITS.AIR_F15 || unitOffense == UNITS.AIR_F16)
		{
			// A preview of AIR_F15 selects the F15 strike; any other value selects the F16 strike.
			mAirStrikeCur = 
				(mRtsStateBase.OnUnitPreviewSelected() == UNITS.AIR_F15)? 
					mRtsUnitFacade.airStrikeF15 :  mRtsUnitFacade.airStrikeF16;
			
			mIsAirStrikeMode 		= true;
			
			// The strike starts at the terrain point under the cursor, which is Vector3.zero if
			// the ray hits no land or sea.
			mAirStrikeCur.TargetPosSet(mRtsUnitFacade.TerrainScreenToWorldPosGet());
			
			mAirStrikeCur.Enable(true);
		}
	}
	
	// true:exit loop
	private bool OnInputProcessAirStrike(InputContext<RTSInputContext> inputContext)
	{
		bool bExitLoop = false;
		
		switch(inputContext.curContext)
		{
		case RTSInputContext.DROP:
		case RTSInputContext.SELECT:
			// With the preview visible the strike is engaged; otherwise it is hidden. In both
			// cases aiming mode ends.
			if(mRtsStateBase.previewShow)
			{
				mAirStrikeCur.Engage();
			}
			else
			{
				mAirStrikeCur.Enable(false);
			}
			
			mIsAirStrikeMode 	= false;
			
			break;
			
		case RTSInputContext.DRAG:
			// The target follows the cursor only while a preview unit is selected, and the
			// strike's visibility follows the preview.
			if(mRtsStateBase.OnUnitPreviewSelected() != UNITS.NONE)
			{
				mAirStrikeCur.TargetPosSet(mRtsUnitFacade.TerrainScreenToWorldPosGet());
			}
			
			mAirStrikeCur.Enable(mRtsStateBase.previewShow);
			break;
		}
		
		// Always false: nothing sets it to true.
		return bExitLoop;
	}
	
	//callback
	
	void OnAirStrikeEngage(UnitAirStrike curAirStrike)
	{
		// An engaged strike counts as one deployment of its own unit type.
		UnitDeployedUpdate(curAirStrike.unitType);
	}
	
	void OnAirStrikeDone(UnitAirStrike curAirStrike)
	{
		curAirStrike.Enable(false);
		
		// Finished strikes reduce unitRemaining, just as casualties do.
		mTotalAirStrikes++;
	}
	
	void OnAirStrikeDestroyed(UnitAirStrike curAirStrike)
	{
		// The loss is recorded under the jet's unit type, not the strike's.
		UnitCasualtyEval(curAirStrike.unitJet.unitType);
		
		curAirStrike.Enable(false);
	}

}
