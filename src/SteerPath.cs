/*
 * Stores a polyline of points and measures how far along it a position or point index lies, either
 * as a raw distance or as a fraction of the total length. The fraction can optionally count the
 * closing segment from the last point back to the first. Segment lengths are worked out once
 * whenever points are assigned, through either constructor or the paths setter, so the per-segment
 * table and the total always match the current points. The range checks each look at the segment
 * that starts at an index and ends at the next index, found with Util.IncrementWrap.
 */
using UnityEngine;

public class SteerPath
{
	private Vector3[] mPts;
	/// <summary>
	/// Entry i holds the length from point i to point i+1; the final entry has no following point,
	/// so DistanceCalculate never writes it and it stays 0.
	/// </summary>
	private float[] mDistances;

	private float mDistanceTotal;
	/// <summary>
	/// Length of the closing segment from the last point back to the first; it is added to the
	/// total only when a caller asks for looping.
	/// </summary>
	private float mDistanceWrap;

	private Color mDebugColor = Color.green;
	
	public SteerPath(Vector3[] pts)
	{
		mPts = pts;
		mDistances = new float[mPts.Length];
		DistanceCalculate();
	}
	
	public SteerPath(Transform[] pts)
	{
		mPts = new Vector3[pts.Length];
		for(int i = 0; i < pts.Length; ++i)
		{
			mPts[i] = pts[i].position;
		}
		mDistances = new float[mPts.Length];
		DistanceCalculate();
	}
	
	public Vector3[] paths
	{
		set { mPts = value; mDistances = new float[mPts.Length]; DistanceCalculate(); }
		get { return mPts; }
	}
	
	public float totalLength
	{
		get { return mDistanceTotal; }
	}
	
	public float totalLengthWrap
	{
		get { return mDistanceTotal + mDistanceWrap; }
	}
	
	public Vector3 lastPt
	{
		get { return mPts[mPts.Length-1]; }
	}	
	
	public Color debugColor
	{
		set { mDebugColor = value; }
	}	
	
	//Total Path Length
	private void DistanceCalculate()
	{
		// Starts the total over, so new points replace the old lengths; a single-point path gives
		// a total of 0.
		mDistanceTotal = 0;
		for(int i = 0; i < (mPts.Length-1); ++i)
		{
			mDistances[i] = Vector3.Distance(mPts[i], mPts[i+1]);
			mDistanceTotal += mDistances[i];
		}
		
		//Special case where we want to go around in a loop
		mDistanceWrap = Vector3.Distance(mPts[mPts.Length-1], mPts[0]);
	}
	
	/// <summary>
	/// Sums the lengths of the segments before curIdx, which is the path length from the first
	/// point to point curIdx. With segment lengths 3 and 4, index 2 gives 7 and index 0 gives 0.
	/// </summary>
	public float DistanceGet(int curIdx)
	{
		float dist = 0;
		
		for(int i = 0; i < curIdx; ++i)
		{
			dist += mDistances[i];
		}
			
		return dist;
	}

	/// <summary>
	/// With a total of 10, a wrap of 5 and a distance of 7, this returns 0.7 without looping and
	/// 7/15 (about 0.47) with it.
	/// </summary>
	public float Distance01Get(int curIdx, bool loop)
	{
		float totalDistance = loop? mDistanceTotal+mDistanceWrap : mDistanceTotal;
		return DistanceGet(curIdx) / totalDistance;
	}

	/// <summary>
	/// Adds how far curPos lies along segment curIdx→next, measured from curPt, to the length of
	/// the path before that segment. The point from Util.VectorNormalPtGet is projected onto the
	/// segment's direction, and the sign of the projection decides whether that length is added or
	/// subtracted.
	/// </summary>
	public float DistanceGet(int curIdx, Vector3 curPos)
	{
		float dist = DistanceGet(curIdx);
		
		int next = Util.IncrementWrap(curIdx, mPts.Length-1);
		
		Vector3 curPt = mPts[curIdx];
		Vector3 nextPt = mPts[next];
		
		Vector3 line = nextPt - curPt;
		Vector3 normalPoint = Util.VectorNormalPtGet( curPos, curPt, nextPt, -1f);
		Vector3 l_norm = line.normalized;
		float projLength = Vector3.Dot( l_norm, (normalPoint - curPt));
		// This vector is relative to curPt, so its magnitude is the absolute value of projLength;
		// the sign test below restores the direction.
		Vector3 nearestPoint = l_norm * projLength;
		
		
		
		if( projLength > 0f )
		{
			dist += nearestPoint.magnitude;
		}
		else
		{
			dist -= nearestPoint.magnitude;
		}
		
		// A position behind the first point would otherwise give a negative distance.
		if( dist <  0f ) dist = 0;
		
		return dist;
	}

	public float Distance01Get( int curIdx, Vector3 curPos, bool loop)
	{
		float dist = DistanceGet(curIdx, curPos);
		
		float totalDistance = loop ? mDistanceTotal+mDistanceWrap : mDistanceTotal;
		
		return dist / totalDistance;
	}
	
	public float Distance01Get( Vector3 curPos, bool loop)
	{
		// Chooses the segment with PathUtil.GetClosestPath and then measures along it.
		int curIdx = GetClosestPath( curPos, loop);
		
		return Distance01Get(curIdx, curPos, loop);
	}
	
	public int GetClosestPath(Vector3 curPos, bool loop)
	{
		return PathUtil.GetClosestPath(mPts, curPos, loop);
	}
    	
	/// <summary>
	/// Returns true when normalPoint lies on curPt's side of the plane through nextPt that is
	/// perpendicular to the segment, which is when the two offsets from nextPt have a positive dot
	/// product.
	/// </summary>
	public bool IsPathIdxInRangeParallel(int curIdx, Vector3 normalPoint)
	{
		int next = Util.IncrementWrap(curIdx, mPts.Length-1);
		
		Vector3 curPt = mPts[curIdx];
		Vector3 nextPt = mPts[next];
		
		float dot = Vector3.Dot(normalPoint - nextPt, curPt - nextPt);
		if(dot > 0) 
		{
		  	return true;// we have passed the far end of the segment 
		}
		return false;
	}
	
	/// <summary>
	/// Tests the segment after the current one (next→nextNxt). Returns false when futurePos is
	/// within threshold of the point Util.VectorNormalPtGet gives on that segment, and true
	/// otherwise; comparing squared values avoids a square root.
	/// </summary>
	public bool IsPathIdxInRangeNxtPath(int curIdx, Vector3 futurePos, float threshold)
	{
		int next = Util.IncrementWrap(curIdx, mPts.Length-1);
		int nextNxt =  Util.IncrementWrap(next, mPts.Length-1);
		
		Vector3 curPt = mPts[next];
		Vector3 nextPt = mPts[nextNxt];

		Vector3 normalPoint = Util.VectorNormalPtGet(futurePos, curPt, nextPt, threshold);
		float dist = (futurePos - normalPoint).sqrMagnitude;
		if(dist <= threshold * threshold) 
		{
		  	return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns false once normalPos is within radius of the segment's end point. With radius 2 and
	/// a distance of 3, the squared distance 9 exceeds 4, so it returns true.
	/// </summary>
	public bool IsPathIdxInRange(int curIdx, Vector3 normalPos, float radius)
	{
		int next = Util.IncrementWrap(curIdx, mPts.Length-1);
		
		Vector3 nextPt = mPts[next];
		
		float dist = (nextPt - normalPos).sqrMagnitude;
		if(dist <= radius * radius ) 
		{
		  	return false;
		}
		return true;
	}
	
	public void DebugDraw(float radius)
	{
		Gizmos.color = mDebugColor;
		
		for(int i = 0; i < mPts.Length; ++i)
		{
			Gizmos.DrawSphere(mPts[i], radius);
			
			// Only the open path's lines are drawn; the closing segment from the last point back
			// to the first is not.
			if(i < mPts.Length-1)
			{
				Gizmos.DrawLine(mPts[i], mPts[i+1]);		
			}
		}
	}
}
