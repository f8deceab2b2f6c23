using UnityEngine;

/// <summary>
/// Base for flying units: steered straight at their own height, with no path graph; they follow a
/// drawn path, fly at a target until it is in range and keep apart from other units.
/// </summary>
[RequireComponent(typeof(OrientationSetup))]
public abstract class UnitSteerAir : UnitBase
{
	protected const float PATH_RADIUS = 50f;
	protected const float PATH_FUTURE_POS = 40f;

	protected OrientationSetup mOrientationSetup;

	protected override void Awake()
	{
		base.Awake();

		mOrientationSetup = GetComponent<OrientationSetup>();
	}

	protected virtual void LateUpdate()
	{
		// Below 20% of max speed the heading is left to subclasses.
		if(mAgentSteer.speedCur > 0.2f * mAgentSteer.speedMax)
		{
			mOrientationSetup.lookDir = mAgentSteer.forward;
		}
	}

	protected override void OnDestMoveEnter()
	{
	}

	protected override void OnIdleUpdate()
	{
		SteerSeperate();
	}

	/// <summary>
	/// A drawn path lies on the ground: the unit follows it and stops over its end at its own height.
	/// </summary>
	protected override void OnDestMoveUpdate()
	{
		Vector3 force = mAgentSteer.SteerFollowPathArriveDecelerate(PATH_FUTURE_POS, PATH_RADIUS, mSteerForceMax);
		force.y = 0f;
		mAgentSteer.ApplyForce(force, mSteerForceMax);
		SteerSeperate();

		if(mAgentSteer.steerPathCur == null)
		{
			return;
		}
		Vector3 end = mAgentSteer.steerPathCur.lastPt;
		end.y = mTransform.position.y;
		if(mAgentSteer.EvaluateStop(end, mAgentSteer.radius * 2f, 0.75f, mUnitGroup, mAgentSteer.radius * 3f))
		{
			Stop();
		}
	}

	/// <summary>
	/// A drawn path is flown first; without one the unit heads straight for the target at its own
	/// height.
	/// </summary>
	protected override void OnTargetSeekUpdate()
	{
		Transform target = mTargetRangeChk.targetLock;
		Vector3 force = Vector3.zero;

		if(mAgentSteer.steerPathCur != null)
		{
			force = mAgentSteer.SteerFollowPathArriveDecelerate(PATH_FUTURE_POS, PATH_RADIUS, mSteerForceMax);
			force.y = 0f;
		}
		else if(target != null)
		{
			Vector3 dest = target.position;
			dest.y = mTransform.position.y;
			force = mAgentSteer.SteerSeekConstant(dest, mSteerForceMax);
		}

		mAgentSteer.ApplyForce(force, mSteerForceMax);
		SteerSeperate();
	}

	/// <summary>
	/// Brakes and hovers in range of the target.
	/// </summary>
	protected override void OnTargetSeekHoldUpdate()
	{
		mAgentSteer.ApplyForce(-mAgentSteer.velocity, mSteerForceMax);
		SteerSeperate();
	}

	private void SteerSeperate()
	{
		if(mUnitAll == null)
		{
			return;
		}

		Vector3 force = mAgentSteer.FlockSeperate(mUnitAll, 1.05f, mSteerForceMax * 0.5f);
		force.y = 0f;
		mAgentSteer.ApplyForce(force, mSteerForceMax);
	}
}
