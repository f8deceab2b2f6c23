/*
 * Draws a range circle around an object with a Vectrosity line, dropping each point onto the
 * surface layer by raycasting down from 2000 units above it. LineCreate builds the line once,
 * sized from the range, and later Draw calls reproject and redraw the points, passing each point
 * set to OnDraw for subclasses. CAMERA_TOP must be set first, since it sizes the line and is the
 * camera the line is drawn through.
 */
using UnityEngine;

using Vectrosity;

public class LineRangeDisplay : MonoBehaviour
{
	public static bool SHOW_LINE_RANGE = true;
	private const int LINE_W_UNIT = 10;

	[SerializeField] private Material mMat;
	[SerializeField] Color mColor = Color.white;
	/// <summary>
	/// -1 means no range: Start builds no line and Draw(pos, range) returns at once.
	/// </summary>
	[SerializeField] protected float mRange = -1;

	[SerializeField] private LayerMask mLayerSurface;
	public static Camera CAMERA_TOP;

	protected VectorLine mLine;
	protected Transform mTransform;

	public Color color
	{
		// Writes to mLine directly, so use it only after the line exists.
		set
		{
			mLine.SetColor(value);
			mColor = value;
		}
	}

	protected virtual void Start()
	{
		if (mRange != -1)
		{
			LineCreate();
		}
	}

	/// <summary>
	/// Only stores values; the line is built later by Start or Draw, and material and color set
	/// here are not reapplied to a line that already exists.
	/// </summary>
	public void Init(float range, Material mat, Color col, LayerMask layerSurface)
	{
		mMat = mat;
		mColor = col;
		mRange = range;
		mLayerSurface = layerSurface;
	}

	private void ComponentsInit()
	{
		if (mTransform != null) return;
		mTransform = GetComponent<Transform>();
	}

	private void LineCreate()
	{
		if (CAMERA_TOP == null)
		{
			print("NOT INITALIZED!");
			Debug.Break();
		}
		// Calculate line coords
		if (mLine != null) return;

		if (mLayerSurface.value == 0)
		{
			Debug.LogError("LayerMask is not set!");
		}

		if (mTransform == null)
		{
			ComponentsInit();
		}

		// The point count is range/15, truncated: a range of 300 gives 20 points, and a range
		// below 15 gives none.
		int numSegment = NumSegmentsGet(mRange);
		var linePoints = new Vector3[numSegment];
		float lineWidth = Util.WorldUnitsToPixel(LINE_W_UNIT, CAMERA_TOP, mTransform.position);

		mLine = new VectorLine("Range_" + name, linePoints, mColor, mMat, lineWidth, LineType.Continuous, Joins.Fill);
		mLine.textureScale = 1;
		Draw(mTransform.position, mRange);
	}

	public void Draw(Vector3 pos)
	{
		Draw(pos, mRange);
	}

	public void Draw(Vector3 pos, float range)
	{
		if (range == -1 || !enabled) return;

		this.mRange = range;

		if (mLine == null)
		{
			// LineCreate draws the new line around this object; it is drawn at pos just below.
			LineCreate();
		}

		var projectedPts = CirclePtProject(pos, range);
		VectorLine.SetCamera3D(CAMERA_TOP);
		mLine.MakeSpline(projectedPts, true);
		mLine.Draw3D();

		OnDraw(projectedPts);
	}

	/// <summary>
	/// Resizes the line when the range changes, then redraws at this object's position; the same
	/// range on an existing line does nothing.
	/// </summary>
	public void Draw(float range)
	{
		if (mLine == null)
		{
			mRange = range;
			LineCreate();
		} else if (mRange != range)
		{
			mRange = range;
			int numSegment = NumSegmentsGet(mRange);
			mLine.Resize(numSegment);
			Draw(mTransform.position, mRange);
		}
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
		if (isActive && mMat == null) return;
		if (isActive != mLine.active) mLine.active = isActive;
	}

	protected virtual void LateUpdate()
	{
		if (mLine == null) return;
		VectorLine.SetCamera3D(CAMERA_TOP);
		// Wraps to 0..1 five times per second, which scrolls the texture along the line.
		mLine.textureOffset = Mathf.Repeat(Time.time * 5, 1);
		ActiveSet(SHOW_LINE_RANGE);
	}

	protected Vector3[] CirclePtProject(Vector3 pos, float radius)
	{
		if (mLine == null) return null;

		int numPoints = mLine.points3.Length;
		float angIncrement = 360f / numPoints;
		float currentAng = 0;
		Vector3 startRay = pos + new Vector3(0, 2000, 0);

		Vector3 currentSearchDir = new Vector3(0, 0, radius);
		Vector3[] projectedPoints = new Vector3[numPoints];
		Vector3 posOriginal = mTransform.position;
		for (int i = 0; i < numPoints; ++i)
		{
			Quaternion ang = Quaternion.AngleAxis(currentAng, Vector3.up);
			Vector3 currentRayStart = startRay + ang * currentSearchDir;
			RaycastHit hit;
			// A hit is raised 2 units above the surface; a miss keeps the ray's horizontal spot at
			// the object's own height.
			if (Physics.Raycast(currentRayStart, Vector3.down, out hit, Mathf.Infinity, mLayerSurface))
			{
				projectedPoints[i] = hit.point;
				projectedPoints[i].y += 2;
			} else
			{
				projectedPoints[i] = currentRayStart;
				projectedPoints[i].y = posOriginal.y;
			}

			currentAng += angIncrement;
		}

		return projectedPoints;
	}

	int NumSegmentsGet(float range)
	{
		return (int)(range * 0.06666667f);
	}

	protected virtual void OnDraw(Vector3[] projectedPts) { }
}
