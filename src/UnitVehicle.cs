/*
 * Land vehicle with one child shooter, an optional deployable state and a minimum range. Idle
 * stops and deploys, while moving and seeking withdraw. Holding tracks the in-range target,
 * deploys or withdraws with it, and flees targets inside the minimum range unless hold stance is
 * on. Each LateUpdate eases the look direction toward velocity while moving, or toward the shooter
 * target when nearly still. It then clears the target while deployment is unfinished. Death spawns
 * timed effects and destroys the unit.
 */
using UnityEngine;

public class UnitVehicle : UnitSteerLand
{
	#region INSPECTOR
	[SerializeField]
	private ParticleSystem mParticleOnDestroyed;
	[SerializeField]
	private ParticleSystem mParticleSmoke;
	/// <summary>
	/// Distance below which targets are fled from and not fired at, and zero turns this off.
	/// </summary>
	[SerializeField]
	private float mMinRange = 50f;
	[SerializeField]
	private bool mLookAtTarget;
	#endregion

	protected Shooter mShooter;
	private DeployableState mDeployState;

	/// <summary>
	/// Smoothed heading while moving, reset to the transform forward when still.
	/// </summary>
	private Vector3 mCurDir = Vector3.zero;
	private Vector3 mLookTargetDir = Vector3.zero;
	private DamageEvaluator mDmgEval = new DamageEvaluator();

	/// <summary>
	/// Turned off by hold stance so the unit keeps position instead of fleeing.
	/// </summary>
	private bool mSteerFleeEnabled = true;

	#region UNITY MONO
	protected override void Awake()
	{
		base.Awake();

		mShooter = GetComponentInChildren<Shooter>();
		// Units of type NONE skip the damage evaluator hookup.
		if(unitType != UNITS.NONE)
		{
			mDmgEval.OnDamageRatingGet += DamageRatingGet;
			mShooter.mOnProjectileHit += mDmgEval.OnProjectileHit;
		}

		mOrientationSetup.baseOrientation = mGrounder.orientation;

		mDeployState = GetComponent<DeployableState>();
	}

	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		mShooter.shootRate = info.mRateOfFire;

		UnitAttr attrInfo = info.AttrLvlGet(attrLvl);
		mShooter.damage = attrInfo.mDmgPerShot;
	}
	
	void Start()
	{
		mShooter.layerTarget = mTargetRangeChk.layerTarget;
		mCurDir = mTransform.forward;
		mLookTargetDir = mCurDir;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		Vector3 velocity = mRigidbody.velocity;

		// A squared speed over 1 means speed above 1, and anything slower counts as still.
		if(velocity.sqrMagnitude > 1f)
		{
			// Lerping by half the smoothed frame time turns the heading gradually, and y is zeroed
			// so the look stays level.
			mCurDir = Vector3.Lerp(mCurDir, velocity, Time.smoothDeltaTime * 0.5f);
			mCurDir.y = 0f;
			mOrientationSetup.lookDir = mCurDir;
		}
		else
		{
			mCurDir = mTransform.forward;
			// Still units face the shooter target only when mLookAtTarget is set.
			LookAtTarget(mShooter.target);
		}

		ShootDeployEval();
	}
	#endregion

	#region ABSTRACT OVERRIDES
	#region UNIT BASE
	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		object retVal = base.ProcessMsg (msg, param);
		switch(msg)
		{
		case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
			mShooter.poolProjectile = (PoolProjectileBase)param;
			break;
			
		case RTS_ENTITY_MSG.STANCE_SET_HOLD:
			// The param must be a bool here, and true means hold position.
			bool holdPos = (bool)param;
			mSteerFleeEnabled = !holdPos;
			break;
		}
		return retVal;
	}

	public override void BehaviourEnabled (bool enabled)
	{
		base.BehaviourEnabled (enabled);

		mShooter.enabled = enabled;
	}
	#endregion
	#endregion

	#region PRIVATE
	private void ShootDeployEval()
	{
		// Without a deploy component or a current target nothing changes.
		if(mDeployState == null || mShooter.target == null)
		{
			return;
		}

		if(!mDeployState.IsDeployDone())
		{
			// No firing until deployment finishes, and once it does the target is refreshed from
			// the range check.
			mShooter.target = null;
		}
		else
		{
			mShooter.target = mTargetRangeChk.targetCurInRange;
		}
	}

	private void LookAtTarget(Transform target)
	{
		if(!mLookAtTarget || target == null)
		{
			return;
		}

		Vector3 lookToTarget = target.position - mTransform.position;
		lookToTarget.y = 0f;

		// Lerps toward the raw, unnormalized offset, and the look direction takes its heading from
		// this vector.
		mLookTargetDir = Vector3.Lerp(mLookTargetDir, lookToTarget, Time.smoothDeltaTime);
		mOrientationSetup.lookDir = mLookTargetDir;
	}

	private void SteerFleeFromMinRange()
	{
		//steer away if target is detected and within MIN RANGE
		if(mMinRange > 0f && mShooter.target != null)
		{
			// Inside 0..mMinRange the unit flees if allowed and drops the target. Outside that
			// range, the agent is told to stop.
			if(TargetRangeChk.IsTargetWithinRange(mTransform.position, mShooter.target.position, 0f, mMinRange))
			{
				if(mSteerFleeEnabled)
				{
					SteerFlee(mShooter.target.position);
				}
				mShooter.target = null;
			}
			else
			{
				mAgentSteer.stop = true;
			}
		}
	}

	private void DeployStateEval()
	{
		if(mDeployState != null)
		{
			// Deploys whenever something is in range and withdraws otherwise, each frame while
			// holding.
			if(mTargetRangeChk.targetCurInRange != null)
			{
				mDeployState.Deploy();
			}
			else
			{
				mDeployState.Withdraw();
			}
		}
	}
	#endregion

	#region ABSTRACT UNIT STEERING OVERRIDES
	#region IDLE
	protected override void OnIdleEnter()
	{
		// The agent stops and, if deployable, the unit deploys straight away.
		mAgentSteer.stop = true;

		if(mDeployState != null)
		{
			mDeployState.Deploy();
		}
	}

	protected override void OnIdleUpdate()
	{
		base.OnIdleUpdate();

		// Refreshing the target first lets the min-range check see this frame's target.
		mShooter.target = mTargetRangeChk.targetCurInRange;

		SteerFleeFromMinRange();
	}

	protected override void OnIdleExit()
	{
		
	}
	#endregion

	#region DEST MOVE
	protected override void OnDestMoveEnter()
	{
		if(mDeployState != null)
		{
			mDeployState.Withdraw();
		}
	}

	protected override void OnDestMoveUpdate()
	{
		base.OnDestMoveUpdate();

		mShooter.target = mTargetRangeChk.targetCurInRange;
	}

	protected override void OnDestMoveExit()
	{
		
	}
	#endregion

	#region TARGET SEEK
	protected override void OnTargetSeekEnter ()
	{
		base.OnTargetSeekEnter();
		// Firing stops and the agent is released so it can follow the new seek path.
		mShooter.target = null;
		mAgentSteer.stop = false;

		if(mDeployState != null)
		{
			mDeployState.Withdraw();
		}
	}

	protected override void OnTargetSeekExit ()
	{
		
	}
	#endregion

	#region TARGET_SEEK_HOLD
	protected override void OnTargetSeekHoldEnter ()
	{
		mShooter.target = mTargetRangeChk.targetCurInRange;

		mAgentSteer.stop = true;
		// Clearing the path keeps the unit in place while holding.
		mSteerPathCur = null;

		if(mDeployState != null && mTargetRangeChk.targetCurInRange != null)
		{
			mDeployState.Deploy();
		}
	}

	protected override void OnTargetSeekHoldUpdate ()
	{
		base.OnTargetSeekHoldUpdate();
		
		mShooter.target = mTargetRangeChk.targetCurInRange;
		
		DeployStateEval();

		SteerFleeFromMinRange();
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
		Vector3 startPos = transform.position;
		// Effects start half an agent radius above the unit.
		startPos.y += mAgentSteer.radius * 0.5f;
		
		ParticleSystem p = (ParticleSystem)Instantiate(mParticleOnDestroyed, startPos, eulRot);
		ParticleSystem p1 = (ParticleSystem)Instantiate(mParticleSmoke, startPos, eulRot);
		
		Destroy(p.gameObject, p.duration);
		Destroy(p1.gameObject, p1.duration + p1.startLifetime);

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

	#region TEST
	/// <summary>
	/// Editor gizmo showing the minimum range as a cyan sphere.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(gameObject.transform.position, mMinRange);
	}
	#endregion
}
