/*
 * Decides continually whether the area under the object's box collider is placeable by firing a
 * grid of downward rays from above the box. The area fails if a trigger overlap was seen, if a hit
 * lands on an A* node rejected by the tag rule, or if a hit distance differs from the previous
 * ray's by more than mHTolerance. Awake derives the grid spacing and start corner in local space.
 * Eval walks rows in z from both outer edges toward the center, RayHorizontal walks each row in x
 * the same way, and RayChk tests a single ray. mOnPlaceable fires only when the result changes.
 */
using UnityEngine;
using Pathfinding;

/// <summary>
/// Vertically fires ray casts in segments horizontally to determine whether the area below is level, walkable surface
/// </summary>
public class SurfaceChecker : MonoBehaviour 
{
	#region events
	public event System.Action<bool> mOnPlaceable;
	#endregion
	
	public bool placeable { get { return mPlaceable; } }
	public Bounds bounds { get { return mBounds; } }
	
	
	[SerializeField] private int mSegmentsHorizontal = 6;
	[SerializeField] private int mSegmentsVectical = 4;
	[SerializeField] private LayerMask mLayerSurface, mLayerIntersect;
	[SerializeField] private float mRayStartY; //uses the bounds height if 0

	/// <summary>
	/// Largest allowed difference in hit distance between two consecutive rays before the surface
	/// counts as uneven.
	/// </summary>
	[SerializeField] private float mHTolerance = 0.05f;
	

	[SerializeField] private int mAstarUnwalkableTag = -1;

	private float mStepX = 1f;
	private float mStepZ = 1f;
	private float mStartX, mStartZ;
	private float mRayDistPrev;
	private Vector3 mCenterLocal = Vector3.zero;
	private Bounds mBounds;
	private Transform mTrans;
	
	private bool mPlaceable, mIntersected;
	
	void Vector3InvScale( ref Vector3 pos, Vector3 scale)
	{
		pos.x /= scale.x;
		pos.y /= scale.y;
		pos.z /= scale.z;
	}
	
	/// <summary>
	/// Bounds extents are in world units; dividing by localScale turns them into local units,
	/// because the grid points are later sent through TransformPoint, which applies the scale
	/// again.
	/// </summary>
	void Awake()
	{
		mBounds = GetComponentInChildren<BoxCollider>().bounds;
		mTrans = transform;

		//eval in local space b/c we are casting our rays vertically
		Vector3 extents = mBounds.extents;
		Vector3InvScale(ref extents, mTrans.localScale);
		mStepX = extents.x * 2f / mSegmentsHorizontal;
		mStepZ = extents.z * 2f / mSegmentsVectical;
		
		// The start is a whole number of steps from the center. With local extent 3 and 6
		// segments, the step is 1 and the start is 3. With 5 segments the step is 1.2 and the
		// start is ceil(2.5)·1.2 = 3.6, which lies outside the box.
		int x = Mathf.CeilToInt(extents.x / mStepX);
		mStartX = x * mStepX;
		x = Mathf.CeilToInt(extents.z / mStepZ);
		mStartZ = x * mStepZ;
		
		if(mRayStartY == 0)
		{
			mRayStartY = mBounds.size.y; 
		}
		
		// The grid is centered on the collider rather than on the transform's pivot.
		mCenterLocal = mTrans.InverseTransformPoint(mBounds.center);
	}
	
	void OnEnable()
	{
		Eval();
	}
	
	void OnDisable()
	{
		// The overlap flag is cleared before the final evaluation, so disabling can report the
		// area as placeable again through the event.
		mIntersected = false;
		Eval();
	}
	
	void Update()
	{
		Eval();
	}
	
	void Eval()
	{
		Vector3 curDir = new Vector3(mStartX, mRayStartY, mStartZ);
		
		Vector3 pt = curDir;
		Vector3 ptNeg = curDir;
		ptNeg.z = -pt.z;
		
		pt.z += mCenterLocal.z;
		ptNeg.z += mCenterLocal.z;
		
		bool placeable = true;
		
		if(mIntersected)
		{
			placeable = false;
		}
		
		if(placeable)
		{
			// The loop test sees len from the previous pass. With a start of 3 and a step of 1.5,
			// the +z rows are 3, 1.5, 0 and -1.5, and the -z rows are -3, -1.5 and 0; the last +z
			// row still fires after len turns negative.
			for(float len = pt.z - mCenterLocal.z; len >= 0; )
			{
				len = pt.z - mCenterLocal.z;
				// -1 marks that no previous ray exists, so the first ray of each row pair is not
				// compared with the row before it.
				mRayDistPrev = -1;
				
				if(!RayHorizontal(pt))
				{
					placeable = false;
					break;
				}
				
				if(len >= 0 && !RayHorizontal(ptNeg))
				{
					placeable = false;
					break;
				}
				
				pt.z -= mStepZ;
				ptNeg.z += mStepZ;
			}
		}
		
		if(placeable != mPlaceable)
		{
			mPlaceable = placeable;
			if(mOnPlaceable != null)
			{
				mOnPlaceable(mPlaceable);
			}
		}
	}
	
	
	bool RayHorizontal(Vector3 curDir)
	{
		Vector3 pt = curDir;
		Vector3 ptNeg = curDir;
		ptNeg.x = -pt.x;
		
		pt.x += mCenterLocal.x;
		ptNeg.x += mCenterLocal.x;
		
		for(float len = pt.x - mCenterLocal.x; len >= 0; )
		{
			len = pt.x - mCenterLocal.x;
			Vector3 rayPt = transform.TransformPoint(pt);
			if(!RayChk(rayPt))
			{
				return false;
			}
			
			if(len >= 0)
			{
				Vector3 negRayPt = transform.TransformPoint(ptNeg);
				if(!RayChk(negRayPt))
				{
					return false;
				}
			}
			
			pt.x -= mStepX;
			ptNeg.x += mStepX;
		}
		
		return true;
	}
	
	bool RayChk(Vector3 startPtWorld)
	{
		RaycastHit hit;
		
		Ray ray = new Ray(startPtWorld, Vector3.down);
		
		// A ray that hits nothing on mLayerSurface counts as passing.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, mLayerSurface.value))
		{ 
			if(!AstarGraphWalkableEval(hit.point))
			{
				return false;
			}
			
			bool heightIsDifferent = false;
			
			float rayDist = Mathf.Abs(hit.point.y - ray.origin.y);

			float distDiff = Mathf.Abs(rayDist - mRayDistPrev);
			// Each hit distance is compared only with the ray fired just before it since the last
			// reset, not with a fixed reference height.
			if(mRayDistPrev != -1 && distDiff > mHTolerance)
			{
				heightIsDifferent = true;
			}
			
			Debug.DrawLine(ray.origin, hit.point, heightIsDifferent? Color.red : Color.green);
			
			mRayDistPrev = rayDist;
			
			if(heightIsDifferent)
			{
				return false;
			}
		}

		return true;
	}
	
	void OnTriggerStay(Collider col)
	{
		mIntersected = true;
	}
	
	/// <summary>
	/// FixedUpdate runs before the physics step that reports OnTriggerStay, so by Update the flag
	/// reflects only the latest step.
	/// </summary>
	void FixedUpdate()
	{
		mIntersected = false;
	}
	
	bool AstarGraphWalkableEval(Vector3 point)
	{
		// Without an active A* graph, only the height check applies.
		if(AstarPath.active == null)
		{
			return true;	
		}
			
		var constraint = NNConstraint.None;
		NNInfo nni = AstarPath.active.GetNearest(point, constraint);
		if( nni.node == null ) 
		{
			return false;
		}
		
		// A node fails only when it is both unwalkable and carries mAstarUnwalkableTag; a point
		// with no nearest node fails regardless.
		if(!nni.node.Walkable && (int)nni.node.Tag == mAstarUnwalkableTag)
		{
			return false;
		}
		
		return true;
	}
}
