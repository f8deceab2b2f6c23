/*
 * Sea unit with one shooter that fires only at targets not behind it. Attribute init copies fire
 * rate and per-shot damage into the shooter and sends projectile hits to a damage evaluator. Start
 * copies the range checker's target layer. Each LateUpdate runs the base heading and sway first,
 * then picks the shooter target and may turn toward a rear target. On death it spawns explosion
 * and smoke effects and destroys the unit.
 */
using UnityEngine;

public class UnitDivers : UnitSteerSea
{
	[SerializeField]
	private ParticleSystem mParticleOnDestroyed;
	[SerializeField]
	private ParticleSystem mParticleSmoke;

	private Shooter mShooter;
	private DamageEvaluator mDmgEval = new DamageEvaluator();

	protected override void Awake()
	{
		base.Awake();
	 
		mShooter = GetComponent<Shooter>();
	}

	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		mShooter.shootRate = info.mRateOfFire;

		UnitAttr attrInfo = info.AttrLvlGet(attrLvl);
		mShooter.damage = attrInfo.mDmgPerShot;

		// Hit results go through the evaluator, which asks this unit for its damage rating.
		mDmgEval.OnDamageRatingGet += DamageRatingGet;
		mShooter.mOnProjectileHit += mDmgEval.OnProjectileHit;
	}

	void Start()
	{
		mShooter.layerTarget = mTargetRangeChk.layerTarget;
	}
	
	protected override void LateUpdate()
	{
		base.LateUpdate();

		TargetMainShootEval();
	}

	private void TargetMainShootEval()
	{
		float speed = mAgentSteer.speedCur;
		
		//only allow targetting if speed is less than Cruise speed
		bool targetable = (stateMoveCur == STATE_MOVE.IDLE || stateMoveCur == STATE_MOVE.TARGET_SEEK_HOLD) && speed < 25f;
		
		// When targetable, these look directions are set after the base LateUpdate and so replace
		// its heading.
		Transform target = mTargetRangeChk.targetCurInRange;
		
		if(target != null)
		{
			Vector3 targetDir = target.position - mTransform.position;
			targetDir.Normalize();
			
			float dot = Vector3.Dot(targetDir, mTransform.forward);
			
			// A dot below -0.25 means the target is more than about 104 degrees off forward. Such
			// a target is not fired at, and the unit turns toward it if allowed.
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
					// Looking along the current forward holds the heading while firing.
					mOrientationSetup.lookDir = mTransform.forward;
				}
			}
		}
		
		mShooter.target = target;
	}
	
	#region IRTSENTITY
	/// <summary>
	/// The base result is kept and returned, and this only adds the projectile pool for the
	/// shooter.
	/// </summary>
	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		object retVal = base.ProcessMsg (msg, param);
		switch(msg)
		{
		case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
			mShooter.poolProjectile = (PoolProjectileBase)param;
			break;
		}
		return retVal;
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
		
		// Euler 270 on X turns the effects' forward axis to point up.
		ParticleSystem pExpl = (ParticleSystem)Instantiate(mParticleOnDestroyed, transform.position, eulRot);
		ParticleSystem pSmoke = (ParticleSystem)Instantiate(mParticleSmoke, transform.position, eulRot);
		
		Destroy(pExpl.gameObject, pExpl.duration);
		// Smoke lives for its duration plus particle lifetime so the last particles finish before
		// removal.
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
}
