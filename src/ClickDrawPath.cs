/*
 * Records a path from screen drags by raycasting onto a layer, lifting each hit by mYOffset, and
 * draws it as a Vectrosity 3D line with a cap object facing along the last segment. DrawBegin
 * starts the path. Draw appends points spaced more than a minimum distance apart until the total
 * length or the buffer runs out. EndPathSet places a preview point after the last one, and DrawEnd
 * returns a copy of the points. DrawPaths shows a given point list as a spline instead. CAMERA_TOP
 * must be set before Start, because the width and every draw use it.
 */
using System;
using UnityEngine;
using Vectrosity;
using Pathfinding;

public class ClickDrawPath : MonoBehaviour
{
	/// <summary>
	/// Called after each point Draw appends, with the new index, the previous point and the new
	/// point.
	/// </summary>
	public Action<int, Vector3, Vector3> mOnCurPathIdxDraw;
	
	[SerializeField]
	private LayerMask mLayer;
	[SerializeField]
	private float mDistMax = 100.0f;
	
	[SerializeField]
	private Material mLineMat;
	[SerializeField]
	private Material mCapMat;

	[SerializeField]
	private float mLineWidthUnit = 4;
	[SerializeField]
	private float mMinUnitMoveUnit = 1;
	[SerializeField]
	private Transform mCap;
	[SerializeField]
	private float mYOffset = 25;

	/// <summary>
	/// Start sets the capacity to ceil(mDistMax / mMinUnitMoveUnit); for example, 100 / 1 gives 100
	/// slots.
	/// </summary>
	private int mMaxPts = 1000;
	private VectorLine mLine;
	private Vector3[] mLinePts;
	private Vector3 mPosPrev;
	/// <summary>
	/// Index of the last committed point; the drawn range and the end cap follow it.
	/// </summary>
	private int mLineIdxCur;
	
	private float mMinUnitMoveSqr;
	
	private bool mIsDrawing;
	private float mDistCur;
	
	private Renderer mRenderer;
	
	public static Camera CAMERA_TOP;

	public float pathProgress01
	{
		set 
		{ 
			// Writing the material's _Cutoff is ignored while drawing.
			if(!mIsDrawing)
				mRenderer.material.SetFloat("_Cutoff", value); 
		}
	}
	
	// Whether this dude is active or not.
	public bool showLine
	{
		get { return mLine.active; }
		// Ignored while drawing, and the cap is switched together with the line so the two stay in
		// step.
		set
		{ 
			if(!mIsDrawing)
			{
				if(mLine.active != value)
				{
					mLine.active = value;
					mCap.gameObject.SetActive(value);
				}
			}
	 	}
	}
	
	public float pathDistance { get { return mDistCur; } }
	public bool isDrawing { get { return mIsDrawing; } }
	
	public LayerMask layer
	{
		get { return mLayer; }
		set { mLayer = value; }
	}
	
	void Start ()
	{
		mMaxPts = Mathf.CeilToInt(mDistMax / mMinUnitMoveUnit);
		mLinePts = new Vector3[mMaxPts];
		
		float packWidth = Util.WorldUnitsToPixel(11.5f, CAMERA_TOP, transform.position);
		mLine = new VectorLine("DrawnPath", mLinePts, mLineMat, packWidth, LineType.Continuous, Joins.Fill);
		mLine.continuousTexture = true;
		mMinUnitMoveSqr = mMinUnitMoveUnit * mMinUnitMoveUnit;
		
		// Kept so pathProgress01 can write to the line's material.
		mRenderer = mLine.vectorObject.renderer;
		pathProgress01 = 0;
		
		mLine.active = false;
	}
	
	void OnDestroy()
	{
		// METHOD LINE NEEDS THIS CALL
		VectorLine.Destroy(ref mLine, gameObject);
		
		if(mCap != null)
			Destroy(mCap.gameObject);
	}
	
	public void CopyFields(ClickDrawPath dst)
	{
		dst.mLayer = mLayer;
		dst.mDistMax = mDistMax;
		dst.mLineMat = mLineMat;
		dst.mCapMat = mCapMat;
		dst.mLineWidthUnit = mLineWidthUnit;
		dst.mMinUnitMoveUnit = mMinUnitMoveUnit;
		
		// The cap is cloned and hidden, so each copy owns a cap that its own OnDestroy removes.
		dst.mCap = Instantiate(mCap) as Transform;
		dst.mCap.gameObject.SetActive(false);
		
		dst.mYOffset = mYOffset;
	}
	
	// Used to determine how to start the line drawing...
	public void DrawBegin(Vector2 scrnPos)
	{
		Ray r = Camera.main.ScreenPointToRay(scrnPos);
		RaycastHit hit;
		
		// Works with trees...
		if(Physics.Raycast(r, out hit, Mathf.Infinity, mLayer))
		{
			Vector3 pos = hit.point;
			pos.y += mYOffset;
			
			mLine.active = true;
			// Restores the full buffer, because DrawEnd resizes the line down to the returned
			// points.
			mLine.Resize(mLinePts);
			mLine.ZeroPoints();
			mLinePts[0] = pos;
			mPosPrev = mLinePts[0];
			mLine.drawEnd = 0;
			mDistCur = 0;
			mLineIdxCur = 0;
			
			pathProgress01 = 0;
			
			mIsDrawing = true;
			DrawLine();
		}
	}
	
	public void EventCurPathIdxDrawReset()
	{
		mOnCurPathIdxDraw = null;
	}
	
	public void SetPt(int idx, Vector3 pt)
	{
		// Logs but still writes when idx is past the drawn range; the y offset is added, so
		// callers pass ground-level points.
		if(idx > mLine.drawEnd)
			Debug.LogError("IDX EXCEED LAST IDX");
		
		pt.y += mYOffset;
		mLinePts[idx] = pt;
	}
	
	public Vector3 GetPt(int idx)
	{
		return mLinePts[idx];
	}
	
	public void LastIdxSet(int idx)
	{
		mLineIdxCur = idx;
		// The drawn range ends one slot past idx, the slot that EndPathSet fills with its preview
		// point.
		mLine.drawEnd = mLineIdxCur + 1;
	}
	
	// Used to finish the line drawing process..
	public void EndPathSet(Vector2 scrnPos)
	{
		// Already finished, or no slot left past the last point
		if(!mIsDrawing || mLineIdxCur >= mMaxPts - 1)
			return;
		
		Ray r = Camera.main.ScreenPointToRay(scrnPos);
		RaycastHit hit;
		
		// Works with trees...
		if(Physics.Raycast(r, out hit, Mathf.Infinity, mLayer))
		{
			Vector3 posEnd = hit.point;
			posEnd.y += mYOffset;
			
			// The preview goes in the slot after the last committed point without advancing
			// mLineIdxCur, so the next Draw overwrites it.
			int idxNext = mLineIdxCur + 1;
			mLine.drawEnd = idxNext;
			mLinePts[idxNext] = posEnd;
			DrawLine();

			Debug.DrawLine(mLinePts[mLineIdxCur], mLinePts[idxNext]);
		}
		else
		{
			// A miss ends drawing for good until DrawBegin runs again.
			mIsDrawing = false;
		}
	}

	// Update the line as the user is dragging...
	public void Draw(Vector2 scrnPos)
	{
		// Already finished
		if(!mIsDrawing)
			return;

		Ray r = Camera.main.ScreenPointToRay(scrnPos);
		RaycastHit hit;

		// Works with trees...
		if(Physics.Raycast(r, out hit, Mathf.Infinity, mLayer))
		{
			Vector3 pos = hit.point;
			pos.y += mYOffset;
			
			Vector3 sd = pos - mPosPrev;
			float dSqr = sd.sqrMagnitude;
			
			// The first point is always taken; later ones only when they are more than the minimum
			// distance from the last accepted position.
			if(mLineIdxCur == 0 || (dSqr > mMinUnitMoveSqr && mIsDrawing))
			{
				// Check cap
				if(mLineIdxCur < mMaxPts - 1)
				{
					// We need to invalidate the length if the accumulated length exceeds the threshold...
					Vector3 diff = pos - mLinePts[mLineIdxCur];
					float dist = mDistCur;
					dist += diff.magnitude;
					
					// The dist has reached the maximum...
					// Just update the cordinates to fit the limit...
					if(dist >= mDistMax)
					{
						// Trims the segment to the remaining length; for example, with 95 drawn,
						// an 8 unit step and a maximum of 100, the point lands 5 units along the
						// step.
						float distRem = mDistMax - mDistCur;
						Vector3 posLimitRem = mLinePts[mLineIdxCur] + diff.normalized * distRem;
						
						// This is where we set the cordinate...
						pos = posLimitRem;
						dist = mDistMax;
						
						// We exceeded the limit so we stop...
						mIsDrawing = false;
					}
					
					mLinePts[++mLineIdxCur] = pos;
					mDistCur = dist;
					mLine.drawEnd = mLineIdxCur;
					DrawLine();

					// Inform the human...
					if(mOnCurPathIdxDraw != null)
						mOnCurPathIdxDraw(mLineIdxCur, mLinePts[mLineIdxCur - 1], mLinePts[mLineIdxCur]);
				}
				else
				{
					mIsDrawing = false;
				}
				
				// Updated even when the buffer is full, so spacing is measured from the last
				// accepted pointer position.
				mPosPrev = pos;
			}
		}
		else
		{
			mIsDrawing = false;
		}
	}
	
	public Vector3[] DrawEnd()
	{
		// Null when there are fewer than two points; otherwise drawEnd + 1 points are copied,
		// which includes a preview point if one was set.
		if(mLineIdxCur <= 0)
			return null;
		
		int size = mLine.drawEnd + 1;
		Vector3[] retPath = new Vector3[size];
		Array.Copy(mLinePts, 0, retPath, 0, size);
		mLine.Resize(retPath);
		DrawLine();
		
		mIsDrawing = false;
		
		return retPath;
	}
	
	public void DrawStop()
	{
		mIsDrawing = false;
	}
	
	public void DrawPaths(Vector3[] pts)
	{
		// Arrays with fewer than two points are ignored, and the caller's array is changed in
		// place by the y lift.
		if(pts.Length < 2)
			return;
		
		for(int i = 0; i < pts.Length; ++i)
		{
			pts[i].y = pts[i].y + mYOffset;
		}
		
		mLine.active = true;
		mLine.Resize(pts);
		mLine.MakeSpline(pts);
		mLineIdxCur = pts.Length - 1;
		pathProgress01 = 0;
		DrawLine();
	}
	
	// Currently, this is created only when the line is being drawn...
	private void SetEndCap()
	{
		// Cannot procesed...
		if(mLine == null || mLine.drawEnd <= 0)
			return;
		
		// Simply get the diff...
		Vector3 posEnd = mLine.points3[mLine.drawEnd];
		// The cap faces from the second-to-last drawn point toward the last one.
		Vector3 dir = posEnd - mLine.points3[mLine.drawEnd - 1];
		
		SetEndCap(dir);
	}
	
	private void SetEndCap(Vector3 dir)
	{
		// Cannot procesed...
		if(mLine == null || mLine.drawEnd <= 0 || dir == Vector3.zero)
			return;
		
		if(!mCap.gameObject.activeSelf)
			mCap.gameObject.SetActive(true);

		if(mCap != null && CAMERA_TOP != null)
		{
			Vector3 posEnd = mLine.points3[mLine.drawEnd];
			mCap.position = posEnd;
			mCap.rotation = Quaternion.LookRotation(dir);
		}
	}
	
	private void DrawLine()
	{
		// Sets the camera that the following Draw3D call draws with.
		VectorLine.SetCamera3D(CAMERA_TOP);
		SetEndCap();
		mLine.Draw3D();
	}
}
