/*
 * Holds one jet and one target marker as a serializable air-strike slot; Init must run before
 * anything else. Init spawns the jet, replaces the serialized target with a spawned copy, and
 * subscribes to the jet's depleted and flight-reached events. The marker's active flag marks
 * whether the strike is available: Enable sets it, Engage does nothing while it is off, and both
 * end events switch it off.
 */
using UnityEngine;
using System;

[Serializable]
public class UnitAirStrike
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] private Transform		mTarget;
	[SerializeField] private UnitNPCJet		mUnitPrefab;
	
	private UnitNPCJet						mUnit;
	
	/*******************************************************PUBLIC******************************************************************/
	public System.Action<UnitAirStrike> mOnAirStrikeEngage, mOnAirStrikeDone, mOnAirStrikeDestroyed;
	public UnitNPCJet						unitJet			{get{return mUnit;}}
	public UNITS							unitType		{get{return mUnit.unitType;}}
	public bool								isTargetValid	{get{return mTarget.gameObject.activeSelf;}}
	
	public void Init()
	{
		mUnit = (UnitNPCJet)UnityEngine.Object.Instantiate(mUnitPrefab);
		mUnit.mOnHitPtsDepleted += OnHitPtsDepleted;
		// From here on the field refers to the copy, so later position and active changes never
		// reach the serialized original.
		mTarget = (Transform)UnityEngine.Object.Instantiate(mTarget);
		
		mUnit.mOnFlightReached += OnAirStrikeDoneHandler;
	}
	
	public void Enable(bool enabled)
	{
		mTarget.gameObject.SetActive(enabled);
	}
	
	public void Engage()
	{
		//Make sure the airstrike target is still available
		if(!mTarget.gameObject.activeSelf) return;
		
		mUnit.Engage(mTarget.position);
		if(mOnAirStrikeEngage != null) mOnAirStrikeEngage(this);
	}
	
	public void TargetPosSet(Vector3 pos)
	{
		mTarget.position = pos;
	}
	
	private void OnHitPtsDepleted(UnitNPCJet npcJet)
	{
		// On destruction, listeners are called while the marker is still active; on completion at
		// 230 the marker is switched off before they are called.
		if(mOnAirStrikeDestroyed != null) mOnAirStrikeDestroyed(this);
		mTarget.gameObject.SetActive(false);
	}
	
	private void OnAirStrikeDoneHandler()
	{
		mTarget.gameObject.SetActive(false);
		if(mOnAirStrikeDone != null) mOnAirStrikeDone(this);
	}
}
