/*
 * Attack helicopter that passes the range checker's current target to a child Shooter every frame
 * and spins its two rotors. Awake finds the Shooter and sends its projectile hits through a
 * DamageEvaluator that asks this unit for its damage rating. Attribute init copies the fire rate
 * and per-shot damage for the level, and Start copies the target layer. LateUpdate runs the hover
 * tilt and then aims the orientation at the shooter's target.
 */
using UnityEngine;

public class UnitApache : UnitAirHover
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] private Transform			mRotorMain;
	[SerializeField] private Transform			mRotorTail;


	private Shooter								mShooter;
	private DamageEvaluator						mDmgEval = new DamageEvaluator();
	
	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected override void Awake()
	{
		base.Awake();
		mShooter = GetComponentInChildren<Shooter>();
		mShooter.mOnProjectileHit += mDmgEval.OnProjectileHit; 	
		
		mDmgEval.OnDamageRatingGet += DamageRatingGet;	
	}
	
	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		mShooter.shootRate = info.mRateOfFire;
		UnitAttr unitAttr = info.AttrLvlGet(attrLvl);
		mShooter.damage = unitAttr.mDmgPerShot;
	}
	
	protected override void Start()
	{
		base.Start();

		mShooter.layerTarget = mTargetRangeChk.layerTarget;
	}
	
	protected override void Update()
	{
		base.Update();
		
		mShooter.target = mTargetRangeChk.targetCurInRange;
		
		//Spin the rotors
		mRotorMain.Rotate(Vector3.forward, 20f);
		// Rotate takes fixed degrees per call, so the rotors spin faster at higher frame rates.
		mRotorTail.Rotate(Vector3.right, 10f);
	}
	
	protected override void LateUpdate()
	{
		base.LateUpdate();
		mOrientationSetup.lookTarget = mShooter.target;
	}

	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		// The base handler runs first, and its result is returned whatever the message is.
		var result = base.ProcessMsg (msg, param);
		switch(msg)
		{
			case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
				mShooter.poolProjectile = (PoolProjectileBase)param;
				break;
		}

		return result;
	}
}
