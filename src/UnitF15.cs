/*
 * Jet carrying a bomb shooter and a machine-gun shooter. Start connects both to one
 * DamageEvaluator and gives both the range checker's target layer. Only the bomb shooter gets the
 * fire rate, damage, projectile pool and enable toggle. Every frame the bomb is aimed at
 * mTargetPos while the ground position lies within mBombRange of it.
 */
using UnityEngine;

public class UnitF15 : UnitNPCJet 
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] 					private Shooter			mShooterBomb;
	[SerializeField] 					private Shooter			mShooterMachineGun;
	[SerializeField]					private float			mBombRange = 300f;

	private DamageEvaluator				mDmgEval = new DamageEvaluator();
	
	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected override void Start()
	{
		base.Start();
		
		mDmgEval.OnDamageRatingGet += DamageRatingGet;
		
		mShooterBomb.layerTarget = mTargetRangeChk.layerTarget;
		mShooterMachineGun.layerTarget = mTargetRangeChk.layerTarget;
		
		mShooterBomb.mOnProjectileHit += mDmgEval.OnProjectileHit; 
		mShooterMachineGun.mOnProjectileHit += mDmgEval.OnProjectileHit;
	}
	
	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		mShooterBomb.shootRate = info.mRateOfFire;
		UnitAttr unitAttr = info.AttrLvlGet(attrLvl);
		mShooterBomb.damage = unitAttr.mDmgPerShot;
	}
	
	protected override void Update()
	{
		base.Update();
		
		// With the default range of 300, the bomb aim is set once the shadow's ground position
		// comes within 300 units of the target position.
		if(Util.WithinRadius(groundPos, mTargetPos, mBombRange))
		{
			mShooterBomb.targetPos = mTargetPos;
		}
		else
		{
			// Out of range, the aim point is reset to Vector3.zero rather than left at the last
			// target.
			mShooterBomb.targetPos = Vector3.zero;
		}
	}
	
	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		switch(msg)
		{
			case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
				mShooterBomb.poolProjectile = (PoolProjectileBase)param;
				break;
		}
		// The base handler is not called, and every message returns null.
		return null;
	}
	
	public override void BehaviourEnabled(bool enabled)
	{
		base.BehaviourEnabled(enabled);
		
		mShooterBomb.enabled = enabled;
	}
}
