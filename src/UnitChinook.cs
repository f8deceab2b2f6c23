/*
 * Transport helicopter with no weapon: Awake switches off the target range checker, attribute init
 * does nothing, and every frame both rotors turn 20 degrees about their local forward axes, so
 * their speed follows the frame rate.
 */
using UnityEngine;

public class UnitChinook : UnitAirHover 
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] private Transform			mRotorMain;
	[SerializeField] private Transform			mRotorTail;
	
	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected override void Awake()
	{
		base.Awake();
		mTargetRangeChk.enabled = false;
	}
	
	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
	}
	
	protected override void Update()
	{
		base.Update();
		
		//Spin the rotors
		mRotorMain.Rotate(Vector3.forward, 20f);
		mRotorTail.Rotate(Vector3.forward, 20f);
	}
}
