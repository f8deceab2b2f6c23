/*
 * Sea vessel with a main gun for surface targets and an anti-air gun with its own range checker.
 * Start gives the air checker and both shooters the main checker's target layer and filters the
 * air checker to air-tagged objects. It also sends hits from both guns to one damage evaluator.
 * Each LateUpdate, after base movement, the main gun gets the in-range target unless it lies
 * behind, and the air gun gets the air checker's target. The main checker rejects air units and
 * targets rated weak.
 */
using UnityEngine;

public class UnitVessel : UnitSteerSea
{
	#region INSPECTOR
	[SerializeField]
	[Space(20)]
	private Shooter mShooterMain;
	[SerializeField]
	private Shooter mShooterAir;
	[SerializeField]
	private TargetRangeChk mTargetRangeChkAir;
	[SerializeField]
	private ParticleSystem mParticleOnDestroyed;
	[SerializeField]
	private ParticleSystem mParticleSmoke;
	#endregion

	private DamageEvaluator mDmgEval = new DamageEvaluator();

	void Start()
	{
		mTargetRangeChkAir.layerTarget = mTargetRangeChk.layerTarget;

		mShooterMain.layerTarget = mTargetRangeChk.layerTarget;
		mShooterAir.layerTarget = mTargetRangeChk.layerTarget;

		// The filter limits the air checker to objects tagged UNIT_AIR.
		mTargetRangeChkAir.mOnTargetEval += OnTargetRangeChkEvalAir;

		mDmgEval.OnDamageRatingGet += DamageRatingGet;
		mShooterMain.mOnProjectileHit += mDmgEval.OnProjectileHit;
		mShooterAir.mOnProjectileHit += mDmgEval.OnProjectileHit;
	}

	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		// Only the main gun takes fire rate and damage from the config.
		mShooterMain.shootRate = info.mRateOfFire;
		
		UnitAttr attrInfo = info.AttrLvlGet(attrLvl);
		mShooterMain.damage = attrInfo.mDmgPerShot;
	}
	
	protected override void LateUpdate()
	{
		base.LateUpdate();
		
		TargetMainShootEval();
		
		mShooterAir.target = mTargetRangeChkAir.targetCurInRange;
	}
	
	private void TargetMainShootEval()
	{
		float speed = mAgentSteer.speedCur;

		//only allow targetting if speed is less than Cruise speed
		bool targetable = (stateMoveCur == STATE_MOVE.IDLE || stateMoveCur == STATE_MOVE.TARGET_SEEK_HOLD) && speed < 25f;

		Transform target = mTargetRangeChk.targetCurInRange;
		
		if(target != null)
		{
			Vector3 targetDir = target.position - mTransform.position;
			targetDir.Normalize();

			float dot = Vector3.Dot(targetDir, mTransform.forward);
			
			// Targets behind the vessel are withheld from the main gun, and the vessel turns
			// toward them when allowed.
			if(dot < -0.25f)
			{
				if(targetable)
				{
					mOrientationSetup.lookDir = targetDir;
				}
				target = null;
			}
			else
			{
				if(targetable)
				{
					mOrientationSetup.lookDir = mTransform.forward;
				}
			}
		}
		
		// Cleared to null when nothing is in range or the target is behind.
		mShooterMain.target = target;
	}

	#region RTS ENTITY
	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		object retVal = base.ProcessMsg (msg, param);
		switch(msg)
		{
		// The primary pool goes to the main gun, and the secondary pool goes to the air gun.
		case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
			mShooterMain.poolProjectile = (PoolProjectileBase)param;
			break;
			
		case RTS_ENTITY_MSG.SHOOTER_INIT_SEC:
			mShooterAir.poolProjectile = (PoolProjectileBase)param;
			break;
		}
		return retVal;
	}

	public override void BehaviourEnabled (bool enabled)
	{
		base.BehaviourEnabled (enabled);

		mShooterMain.enabled = enabled;
		mShooterAir.enabled = enabled;
	}
	#endregion 
	
	#region ABSTRACT UNIT STEERING OVERRIDES
	#region IDLE
	protected override void OnIdleEnter()
	{
		
	}
	
	protected override void OnIdleExit()
	{
		
	}
	#endregion
	
	#region DEST MOVE
	protected override void OnDestMoveEnter()
	{
		
	}
	
	protected override void OnDestMoveExit()
	{
		
	}
	#endregion
	
	#region TARGET SEEK
	protected override void OnTargetSeekExit ()
	{
		
	}
	#endregion
	
	#region TARGET_SEEK_HOLD
	protected override void OnTargetSeekHoldEnter ()
	{
		
	}
	
	protected override void OnTargetSeekHoldExit ()
	{
		
	}
	#endregion
	
	#region DEATH
	protected override void OnDeathEnter()
	{
		base.OnDeathEnter();

		Quaternion eulRot = Quaternion.Euler(270f, 0f, 0f);
		
		// Effects are rotated so their forward axis points up, and smoke outlives its duration by
		// the particle lifetime.
		ParticleSystem pExpl = (ParticleSystem)Instantiate(mParticleOnDestroyed, transform.position, eulRot);
		ParticleSystem pSmoke = (ParticleSystem)Instantiate(mParticleSmoke, transform.position, eulRot);
		
		Destroy(pExpl.gameObject, pExpl.duration);
		Destroy(pSmoke.gameObject, pSmoke.duration + pSmoke.startLifetime);
		
		RTSObjDestroy(false);
	}
	
	protected override void OnDeathUpdate()
	{
		
	}

	protected override void OnDeathExit()
	{
		
	}
	#endregion
	#endregion

	private bool OnTargetRangeChkEvalAir(GameObject curTargetToEval)
	{
		if(curTargetToEval.tag == "UNIT_AIR")
		{
			return true;
		}
		return false;
	}

	protected override bool OnTargetRangeChkEval(GameObject curTargetToEval)
	{
		// Air targets are left to the air gun, and surface targets rated WEAK by DamageRatingGet
		// are skipped.
		UNIT_CATEGORY cat = GlobalDataGame.UnitCategoryGet(curTargetToEval.tag);
		if(cat == UNIT_CATEGORY.AIR)
		{
			return false;
		}
		else
		{
			DMG_RATING rating = DamageRatingGet(cat);
			if(rating == DMG_RATING.WEAK)
			{
				return false;
			}
		}
		return true;
	}
}
