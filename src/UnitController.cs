using UnityEngine;

/// <summary>
/// Added to each attacking unit: sends the unit along the path the player drew for it, to a target
/// when the path ends on one, and shows the drawn line shrinking as the unit travels it.
/// </summary>
public class UnitController : MonoBehaviour
{
	private UnitBase mUnitBase;
	private ClickDrawPath mLinePath;
	private AbstractRTSObject mTargetDrawnTo;
	private bool mIsFollowing;

	public UnitBase unitBase { get { return mUnitBase; } }
	public ClickDrawPath linePath { get { return mLinePath; } }

	public bool linePathShow
	{
		set { mLinePath.showLine = value; }
	}

	public AbstractRTSObject targetDrawnTo
	{
		get { return mTargetDrawnTo; }
		set { mTargetDrawnTo = value; }
	}

	void Awake()
	{
		mUnitBase = GetComponent<UnitBase>();
		mLinePath = GetComponent<ClickDrawPath>();
	}

	void LateUpdate()
	{
		if(!mIsFollowing || mLinePath == null)
		{
			return;
		}

		AgentSteer agent = mUnitBase.agentSteer;
		if(mUnitBase.stateMoveCur == UnitBase.STATE_MOVE.IDLE || agent.steerPathCur == null)
		{
			mIsFollowing = false;
			mLinePath.showLine = false;
			return;
		}
		mLinePath.pathProgress01 = agent.PathTravelled01Get();
	}

	public void PathDrawnSet(Vector3[] pts)
	{
		mTargetDrawnTo = null;
		mUnitBase.PathFollow(pts);
		mIsFollowing = true;
	}

	public void PathDrawnToTarget(Vector3[] pts)
	{
		mUnitBase.PathFollow(pts);
		mUnitBase.TargetSeek(mTargetDrawnTo);
		mIsFollowing = true;
	}
}
