using UnityEngine;
using System;

/// <summary>
/// A called-in jet: hidden until engaged, then it flies one straight pass at its flight height over
/// the target point along its own heading, from mFlightDist before the target to mFlightDist past it,
/// and hides again, ready for the next strike.
/// </summary>
public abstract class UnitNPCJet : UnitNPC
{
	[SerializeField]
	private float mFlightDist = 1500f;
	[SerializeField]
	private float mFlightHeight = 200f;

	protected Vector3 mTargetPos;
	private Vector3 mFlightEnd;
	private bool mIsFlying;

	public event Action<UnitNPCJet> mOnHitPtsDepleted;
	public event Action mOnFlightReached;

	protected virtual void Start()
	{
		if(!mIsFlying)
		{
			gameObject.SetActive(false);
		}
	}

	public void Engage(Vector3 targetPos)
	{
		mTargetPos = targetPos;

		Vector3 dir = mTransform.forward;
		dir.y = 0f;
		dir.Normalize();
		Vector3 flightPos = targetPos + Vector3.up * mFlightHeight;
		mFlightEnd = flightPos + dir * mFlightDist;

		position = flightPos - dir * mFlightDist;
		mIsFlying = true;
		gameObject.SetActive(true);
		PathFollow(new Vector3[] { position, mFlightEnd });
	}

	protected override void OnHitPtsDepleted()
	{
		base.OnHitPtsDepleted();
		if(mOnHitPtsDepleted != null) mOnHitPtsDepleted(this);
	}

	protected override void OnDestMoveUpdate()
	{
		mAgentSteer.ApplyForce(mAgentSteer.SteerSeekConstant(mFlightEnd, mSteerForceMax), mSteerForceMax);

		if(Util.WithinRadius(mTransform.position, mFlightEnd, mAgentSteer.radius * 2f))
		{
			Stop();
			mIsFlying = false;
			gameObject.SetActive(false);
			if(mOnFlightReached != null) mOnFlightReached();
		}
	}

	protected override void OnIdleEnter() {}
	protected override void OnIdleExit() {}
	protected override void OnDestMoveEnter() {}
	protected override void OnDestMoveExit() {}
	protected override void OnTargetSeekEnter() {}
	protected override void OnTargetSeekExit() {}
	protected override void OnTargetSeekHoldEnter() {}
	protected override void OnTargetSeekHoldExit() {}

	protected override void OnDeathEnter()
	{
		RTSObjDestroy(false);
	}

	protected override void OnDeathUpdate() {}
	protected override void OnDeathExit() {}
}
