/*
 * Base for units that get A* routes from a shared path requester and follow them with a steering
 * agent. A move order or a new seek target clears the current steer path and requests a route. The
 * PathTargetSeekSet callback wraps the returned points in a SteerPath and gives it to the agent.
 * While seeking, the unit subscribes to the target's move event so each move can trigger a new
 * request. Helpers query the graph picked by the graph index to detect unwalkable nodes and steer
 * back toward walkable ground.
 */
using UnityEngine;
using Pathfinding;

[RequireComponent(typeof(Rigidbody))]
public abstract class UnitAstar : UnitBase
{
	#region INSPECTOR
	[SerializeField]
	private int mAstarGraphIdx = 0;
	#endregion
	
	/// <summary>
	/// Shared by every unit of this type. The pathRequester setter logs a warning on null but still
	/// stores the value.
	/// </summary>
	private static PathRequest mPathRequest;
	/// <summary>
	/// Target whose OnMoved event this unit is subscribed to, kept so the handler can be removed on
	/// retarget or death.
	/// </summary>
	private IMovable mMovableTargetCur = null;

	private SteerPath mSteerPathTargetSeek;
	protected Rigidbody mRigidbody;

	public static PathRequest pathRequester
	{
		set { 
			if(value == null)
			{
				Debug.LogWarning("PATH REQUESTER NOT FOUND!");
			}
			mPathRequest = value; 
		}
	}

	public int astarGraphIdx
	{
		get { return mAstarGraphIdx; }
		set {
			mAstarGraphIdx = value;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		mRigidbody = GetComponent<Rigidbody>();
	}

	protected override void OnTargetSeek (AbstractRTSObject target)
	{
		//retarget if target is different
		IMovable newTarg = target as IMovable;
		// A target that is not IMovable becomes null, which clears the current target after
		// unsubscribing. The same target returns early so the handler is not added twice.
		if(newTarg == mMovableTargetCur)
		{
			return;
		}
		
		// The Component cast makes this use Unity's null check, so a destroyed target counts as
		// null.
		if((Component)mMovableTargetCur != null)
		{
			mMovableTargetCur.OnMoved -= OnTargetMoved;
		}
		
		//get new target
		mMovableTargetCur = newTarg;
		
		if(mMovableTargetCur != null)
		{
			mMovableTargetCur.OnMoved += OnTargetMoved;
			
			// Called once right away so a path is requested without waiting for the target to
			// move.
			OnTargetMoved(mMovableTargetCur);
		}
	}

	protected override void OnMoveTo(Vector3 targetDest)
	{
		if(mPathRequest == null) 
		{
			return;
		}

		mSteerPathCur = null;
		mPathRequest.PathABGet(mTransform.position, targetDest, 1, PathTargetSeekSet);
	}
	
	protected override void OnTargetSeekEnter ()
	{
		//always poll path
		if(mSteerPathCur == null)
		{
			SeekTo(mMovableTargetCur);
		}
	}

	protected override void OnDeathEnter()
	{
		if((Component)mMovableTargetCur != null)
		{
			mMovableTargetCur.OnMoved -= OnTargetMoved;
		}
	}

	protected bool AstarIsInUnWalkableNode(Vector3 curPos)
	{
		// NNConstraint.None accepts unwalkable nodes, so the nearest node can be tested for
		// walkability.
		NNConstraint nnc = NNConstraint.None;
		// Bit mask for the configured graph only, e.g. index 2 gives 4, so other graphs are
		// ignored.
		nnc.graphMask = 1 << mAstarGraphIdx;
		NNInfo nInfo = AstarPath.active.GetNearest(curPos, nnc);
		
		if(nInfo.node != null && !nInfo.node.Walkable)
		{
			return true;
		}
		return false;
	}

	protected Vector3 AstarNearestWalkablePosGet(Vector3 curPos)
	{
		// The Default constraint, limited to the same graph, gives a walkable nearest node, and
		// clampedPosition is the point moved onto it.
		NNConstraint nnc = NNConstraint.Default;
		nnc.graphMask = 1 << mAstarGraphIdx;
		NNInfo nInfo = AstarPath.active.GetNearest(curPos, nnc);

		return nInfo.clampedPosition;
	}

	//force steered
	protected Vector3 SteerAwayUnwalkableNode(float maxForce)
	{
		// Local left scaled by 0.75 in world space, used to angle the two side probes.
		Vector3 bitAngle = mTransform.TransformDirection(Vector3.left * 0.75f);
		
		// Probes: one two radii straight ahead, one angled left-forward and one angled
		// right-forward.
		Vector3[] steerPts = new Vector3[]{
			mTransform.position + mAgentSteer.forward * mAgentSteer.radius * 2f,
			mTransform.position + (bitAngle + mAgentSteer.forward) * mAgentSteer.radius,
			mTransform.position + (-bitAngle + mAgentSteer.forward) * mAgentSteer.radius
		};
		
		Vector3 steerForce = Vector3.zero;
		for(int i = 0, len = steerPts.Length; i < len; i++)
		{
			Vector3 pt = steerPts[i];
			if(AstarIsInUnWalkableNode(pt))
			{
				Vector3 nearestPos = AstarNearestWalkablePosGet(pt);
				Vector3 curForce = (nearestPos - pt);
				
				//if is far-left or far-right, force correction
				if(i == 1)
				{
					// A blocked side probe pushes to the opposite forward diagonal instead of
					// toward the nearest walkable point.
					curForce = -bitAngle + mAgentSteer.forward;
				}
				else if(i == 2)
				{
					curForce = bitAngle + mAgentSteer.forward;
				}
				
				//steer force should be horizontal
				curForce.y = 0f;
				steerForce += curForce;
			}
		}
		
		// The sum is scaled to maxForce. With no blocked probe it stays zero, because Normalize
		// leaves a zero vector at zero.
		steerForce.Normalize();
		steerForce *= maxForce;
		
		Debug.DrawRay(mTransform.position, steerForce, new Color(1f, 0.5f, 1f));
		return steerForce;
	}

	#region TARGET HELPER
	private void OnTargetMoved(IMovable target)
	{
		//do not interrupt unit
		if(mSteerPathCur != null && mAgentSteer.steerPathCur == mSteerPathCur && mAgentSteer.PathTravelled01Get() < 0.8f)
		{
			return;
		}
		
		SeekTo(target);
	}
	
	private void SeekTo(IMovable target)
	{
		//target is destroyed
		if((Component)target == null)
		{
			return;
		}
		
		mSteerPathCur = null;
		// Aims at the target's position plus one second of its velocity.
		mPathRequest.PathABGet(mTransform.position, target.position + target.velocity * 1f, 1, PathTargetSeekSet);
	}
	
	/// <summary>
	/// Callback for every request made here, and the new path replaces the agent's current one.
	/// </summary>
	private void PathTargetSeekSet(Vector3[] pts)
	{
		if(pts.Length <= 0)
		{
			Debug.Break();
		}
		
		mSteerPathTargetSeek = new SteerPath(pts);
		mAgentSteer.PathSet(mSteerPathTargetSeek, false, false);
	}
	#endregion
}
