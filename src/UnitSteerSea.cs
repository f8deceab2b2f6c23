/*
 * Steering layer for sea units on top of the A* base, which drives the agent in each state update
 * and animates a bobbing, swaying body. Idle and hold keep units apart and push them off
 * unwalkable nodes. Seeking follows the current path with probes and group separation, and
 * destination moves also stop near the last path point. LateUpdate points the orientation setup
 * along the agent's heading above 20 percent of max speed, then moves the body mesh with two
 * looping sine tweens. Subclasses call base.LateUpdate first and may then replace the look
 * direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(OrientationSetup))]
public abstract class UnitSteerSea : UnitAstar
{
	/// <summary>
	/// Path radius and future-position distance passed to path-following steering.
	/// </summary>
	protected const float PATH_RADIUS = 100f;
	protected const float PATH_FUTURE_POS = 100f;
	
	#region INSPECTOR
	[SerializeField]
	private Transform mBodyMain;
	#endregion
	
	private Tween mTweenOscillate;
	private Tween mTweenSway;
	/// <summary>
	/// Random per unit, like the tween periods, so units do not bob in step.
	/// </summary>
	private float mSwaySpd = 0f;

	protected OrientationSetup mOrientationSetup;
	
	#region UNITY MONO
	protected override void Awake()
	{
		base.Awake();

		mTweenOscillate = new Tween(Random.Range(1f, 1.5f), true, Tween.TYPE.LINEAR_SIN);
		mTweenSway = new Tween(Random.Range(1.5f, 2f), true, Tween.TYPE.LINEAR_SIN);
		mOrientationSetup = GetComponent<OrientationSetup>();
		mSwaySpd = Random.Range(0.5f, 0.75f);
	}
	
	protected virtual void LateUpdate()
	{
		// Below 20 percent of max speed the look direction is left alone, e.g. with a max of 50
		// only speeds over 10 turn the body.
		if(mAgentSteer.speedCur > 0.2f * mAgentSteer.speedMax)
		{
			mOrientationSetup.lookDir = mAgentSteer.forward;
		}

		float deltaAmt = Time.deltaTime * mSwaySpd;

		mTweenOscillate.Update(Time.deltaTime);
		mTweenSway.Update(deltaAmt);

		Vector3 pos = mBodyMain.localPosition;
		// Maps the 0..1 tween ratio to a local height of -0.1..0.1, e.g. a ratio of 0.75 gives
		// 0.05.
		pos.y = (-1f + mTweenOscillate.curRatio * 2f) * 0.1f;
		mBodyMain.localPosition = pos;

		// The angle runs from -10 to 10 and is scaled by the slowed delta, so it acts as a turn
		// rate, not a fixed angle.
		float angle = -10 + mTweenSway.curRatio * 20f;
		mBodyMain.Rotate(-Vector3.up, angle * deltaAmt, Space.World);
	}

	public override void RotationUpdate (float rotUpd)
	{
		base.RotationUpdate (rotUpd);

		mOrientationSetup.RotationApply();
	}
	#endregion
	
	#region ABSTRACT OVERRIDES
	#region UNIT BASE
	/// <summary>
	/// Returns the position for ground queries and null for every other message, including hold
	/// stance.
	/// </summary>
	public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
	{
		switch(msg)
		{
		case RTS_ENTITY_MSG.POSITION_GROUND_GET:
			return position;

		case RTS_ENTITY_MSG.STANCE_SET_HOLD:
			break;
		}
		return null;
	}
	#region IDLE
	protected override void OnIdleUpdate()
	{
		SteerAvoidWhileIdle();
	}
	#endregion
	#region DEST MOVE
	protected override void OnDestMoveUpdate()
	{
		SteerAvoidWhileMoving();

		Vector3 force = mAgentSteer.SteerFollowPathArriveDecelerate(PATH_RADIUS, PATH_FUTURE_POS, mSteerForceMax);
		mAgentSteer.ApplyForce(force, mSteerForceMax);

		if(mAgentSteer.steerPathCur != null)
		{
			// Stop is judged against the path's last point, with distances scaled from the agent
			// radius and the unit's group.
			bool stop = mAgentSteer.EvaluateStop<UnitBase>(mAgentSteer.steerPathCur.lastPt, mAgentSteer.radius * 4f, 0.75f, mUnitGroup, mAgentSteer.radius * 3f);
			if(stop)
			{
				Stop();
			}
		}
	}
	#endregion
	#region TARGET SEEK
	protected override void OnTargetSeekUpdate ()
	{
		base.OnTargetSeekUpdate();

		if(mAgentSteer.steerPathCur != null)
		{
			//figure out agent's distance to target
			float sqrDistToTarget = (mAgentSteer.steerPathCur.lastPt - mTransform.position).sqrMagnitude;
			// 100 is squared, so 10 units. Farther away it uses moving avoidance, and nearer it
			// uses idle-style separation.
			if(sqrDistToTarget > 100f)
			{
				SteerAvoidWhileMoving();
			}
			else
			{
				SteerAvoidWhileIdle();
			}
		}
		
		Vector3 force = mAgentSteer.SteerFollowPathArriveDecelerate(PATH_RADIUS, PATH_FUTURE_POS, mSteerForceMax);
		mAgentSteer.ApplyForce(force, mSteerForceMax);
	}
	#endregion
	#region TARGET_SEEK_HOLD
	protected override void OnTargetSeekHoldUpdate ()
	{
		base.OnTargetSeekHoldUpdate();
		
		SteerAvoidWhileIdle();
	}
	#endregion
	#endregion
	#endregion

	#region HELPER
	private void SteerAvoidWhileIdle()
	{
		// Without a list of other units it falls back to all units.
		ICollection<UnitBase> avoidUnits = (mUnitOthers == null ? (ICollection<UnitBase>)mUnitAll : mUnitOthers);
		
		Vector3 steerAvoid = mAgentSteer.SteerToAvoidWhileIdle<UnitBase>(3f, avoidUnits, mSteerForceMax * 0.2f);
		steerAvoid.y = 0f;
		mAgentSteer.ApplyForce(steerAvoid, mSteerForceMax);
		
		float seperateForceMax = mSteerForceMax * 0.75f;
		// Separation is capped at 75 percent of max force and flattened so it never lifts the
		// unit.
		Vector3 seperation = mAgentSteer.FlockSeperate(avoidUnits, 1.05f, seperateForceMax);
		seperation.y = 0f;
		mAgentSteer.ApplyForce(seperation, mSteerForceMax);
		
		Debug.DrawRay(mTransform.position, seperation.normalized * 200f, Color.green);
		
		//acknowledge unwalkable node when shit happens
		if(AstarIsInUnWalkableNode(mTransform.position))
		{
			Vector3 nearestPos = AstarNearestWalkablePosGet(mTransform.position);
			Vector3 steerForce = nearestPos - mTransform.position;
			steerForce.Normalize();
			steerForce *= mSteerForceMax;
			mAgentSteer.ApplyForce(steerForce);
			// Higher mass while on an unwalkable node makes this unit harder for others to push
			// further in.
			mRigidbody.mass = 10f;
		}
		else
		{
			mRigidbody.mass = 1f;
		}
	}

	private void SteerAvoidWhileMoving()
	{
		Vector3 steerAvoid = Vector3.zero;
		
		steerAvoid = SteerAwayUnwalkableNode(mSteerForceMax * 0.9f);
		mAgentSteer.ApplyForce(steerAvoid, mSteerForceMax);
		
		if(mUnitGroup != null)
		{
			
			// Speed ratio clamped to 0.5..1 weights separation, e.g. 20 of max 50 gives 0.4,
			// raised to 0.5.
			float normSpeed = Mathf.Clamp((mAgentSteer.speedCur / mAgentSteer.speedMax), 0.5f, 1f);
			
			Vector3 seperation = mAgentSteer.FlockSeperate(mUnitGroup, 1.05f, mSteerForceMax * 0.9f * normSpeed);
			seperation.y = 0f;
			mAgentSteer.ApplyForce(seperation, mSteerForceMax);
		}
	}
	#endregion
}
