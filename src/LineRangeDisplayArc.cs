/*
 * Draws a pie-slice outline for a range with a Vectrosity line: an edge from the center out to the
 * arc, an arc of ±mAng around the object's facing, and an edge back to the center. Every point is
 * projected onto the surface layer by RaycastPt, raised 2 units on a hit or left at the object's
 * height on a miss. Segment counts, and so the point array size, are fixed in Start from mRange,
 * so later range changes do not resize the line. Update redraws only when the rotation changes;
 * moving without turning does not redraw.
 */
using UnityEngine;
using Vectrosity;

public class LineRangeDisplayArc : MonoBehaviour
{
	private const int LINE_W_UNIT = 10;

	[SerializeField] Material mMat;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] protected float mRange = -1;
	[SerializeField] protected float mAng = 45;

	[SerializeField] private LayerMask mLayerSurface;

	private Transform mTransform;
	protected VectorLine mLine;


	private int mLineSegment;
	private int mArcSegment;
	private Quaternion mPrevRot;

	void Start()
	{
		mTransform = GetComponent<Transform>();
		float lineWidth = Util.WorldUnitsToPixel(LINE_W_UNIT, LineRangeDisplay.CAMERA_TOP, mTransform.position);

		mArcSegment = NumSegmentsGetArc(mRange);
		mLineSegment = NumSegmentGetLine(mRange);

		// The layout is first edge, then arc, then second edge; for example, a range of 420 gives
		// 6 edge points on each side and 9 arc points, 21 in all.
		var linePoints = new Vector3[mArcSegment + mLineSegment * 2];

		mLine = new VectorLine("Range_" + name, linePoints, mColor, mMat, lineWidth, LineType.Continuous, Joins.Fill);
		mLine.textureScale = 1;
		mPrevRot = mTransform.rotation;
		Draw(mTransform.position, mRange);

	}

	void OnEnable()
	{
		ActiveSet(true);
	}

	void OnDisable()
	{
		ActiveSet(false);
	}

	void OnDestroy()
	{
		if (mLine == null) return;
		VectorLine.Destroy(ref mLine);
	}

	void ActiveSet(bool isActive)
	{
		if (mLine == null) return;
		if (isActive != mLine.active) mLine.active = isActive;
	}


	public void Draw(Vector3 pos)
	{
		Draw(pos, mRange);
	}

	public void Draw(Vector3 pos, float range)
	{
		var projectedPts = ProjectArc(pos, range);
		VectorLine.SetCamera3D(LineRangeDisplay.CAMERA_TOP);
		// Open spline, since both edges already meet at the center.
		mLine.MakeSpline(projectedPts, false);
		mLine.Draw3D();
	}

	void Update()
	{
		VectorLine.SetCamera3D(LineRangeDisplay.CAMERA_TOP);
		mLine.textureOffset = Mathf.Repeat(Time.time * 5, 1);

		if (mPrevRot != mTransform.rotation)
		{
			Draw(mTransform.position, mRange);
			mPrevRot = mTransform.rotation;
		}
	}

	private Vector3[] ProjectArc(Vector3 pos, float radius)
	{
		if (mLine == null) return null;

		Vector3 startRay = pos + new Vector3(0, 2000, 0);


		Vector3 currentSearchDir = new Vector3(0, 0, radius);
		Vector3[] projectedPoints = new Vector3[mArcSegment + mLineSegment * 2];

		
		Vector3 start1;
		Vector3 lineStep1 = LineToArcStepGet(currentSearchDir, -mAng, out start1);
		LineDirSetup(0, 0, projectedPoints, startRay, lineStep1);


		Vector3 start2;
		Vector3 lineStep2 = LineToArcStepGet(currentSearchDir, mAng, out start2);
		// Lifted to ray height so the second edge casts from the same height as the first.
		start2.y = startRay.y;
		// segmentOffset 1 starts one step inside the arc end and walks back, so with 6 edge points
		// the last one lands 6 steps back, at the center; this mirrors the first edge, which
		// starts at the center and stops one step short of the arc.
		LineDirSetup(mLineSegment + mArcSegment, 1, projectedPoints, start2, -lineStep2);

		// Dividing by the arc count minus one puts the first and last arc points exactly at -mAng
		// and +mAng; 45° with 9 arc points gives 11.25° steps.
		float angIncrement = mAng * 2 / (mArcSegment - 1);
		float currentAng = -mAng;
		for (int i = mLineSegment; i < mLineSegment + mArcSegment; ++i)
		{
			Quaternion ang = mTransform.rotation * Quaternion.AngleAxis(currentAng, Vector3.up);
			Vector3 currentRayStart = startRay + ang * currentSearchDir;
			RaycastPt(currentRayStart, ref projectedPoints[i]);

			currentAng += angIncrement;
		}

		return projectedPoints;
	}

	/// <summary>
	/// Returns one edge step, radius/mLineSegment units long along the rotated direction, and
	/// writes the arc end point to dst.
	/// </summary>
	Vector3 LineToArcStepGet(Vector3 radius, float ang, out Vector3 dst)
	{
		Quaternion rot = mTransform.rotation * Quaternion.AngleAxis(ang, Vector3.up);
		dst = mTransform.position + rot * radius;
		
		Vector3 dir = dst - mTransform.position;
		dir.Normalize();

		return dir * (radius.magnitude / mLineSegment);
	}

	void LineDirSetup(int startIdx, int segmentOffset, Vector3[] curPts, Vector3 start, Vector3 stepDir)
	{
		for (int i = startIdx; i < startIdx + mLineSegment; ++i)
		{
			Vector3 startRay = start + ((i - startIdx + segmentOffset)) * stepDir;
			RaycastPt(startRay, ref curPts[i]);
		}
	}

	void RaycastPt(Vector3 startRay, ref Vector3 curPt)
	{
		RaycastHit hit;
		if (Physics.Raycast(startRay, Vector3.down, out hit, Mathf.Infinity, mLayerSurface))
		{
			curPt = hit.point;
			curPt.y += 2;
		} else
		{
			curPt = startRay;
			curPt.y = mTransform.position.y;
		}
	}

	/// <summary>
	/// Both counts round up, so any positive range gets at least one edge point and one arc point.
	/// </summary>
	int NumSegmentGetLine(float range)
	{
		return Mathf.CeilToInt(range * 0.012f);
	}

	int NumSegmentsGetArc(float range)
	{
		return Mathf.CeilToInt(range * 0.020f);
	}
}
