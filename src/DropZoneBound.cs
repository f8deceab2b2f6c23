using UnityEngine;
using Vectrosity;

/// <summary>
/// Drop-zone outline. Editor polyline points are dropped onto the surface, and containment is
/// checked in the XZ plane only.
/// </summary>
public class DropZoneBound : MonoBehaviour
{
	[SerializeField]
	LayerMask mRaySurface;//used to get per point Y height of bound
	[SerializeField]
	Material mLineMat;//line visual
	[SerializeField]
	Camera mCamLine;//line camera
	[SerializeField]
	PolyLine mPolyLine;

	[SerializeField]
	Transform mLookTarget;//used only when aircraft is facing the dropzone

	[SerializeField]
	Color mColor = Color.green;

	public Transform transform{ get{ return mTrans;} }
	public Vector3 lookTarget{ get{ return mLookTarget.position;} }
	public Color lineColor
	{
		set
		{	
			if(mLine!=null)
				mLine.SetColor(value);
			mColor = value;
		}
	}

	VectorLine mLine;

	Vector3[] mRayPts;
	Vector3[] mPts;
	Vector2[] mPts2D;

	Transform mTrans;//cache
	void Awake()
	{
		mTrans = GetComponent<Transform>();
	}

	void Start()
	{
		PointSetupPolyLine();
		// Turns a 15 world-unit width at the zone's position into pixels for this camera.
		float lineW = Util.WorldUnitsToPixel(15f, mCamLine, mTrans.position);
		mLine = new VectorLine("LineDropZone", mPts, mColor, mLineMat, lineW, LineType.Continuous, Joins.Fill);
		mLine.textureScale = 1f;

		VectorLine.SetCamera3D(mCamLine);//set the line's camera
		mLine.Draw3D();
	}

	void PointSetupPolyLine()
	{
		// Each point casts straight down. A point that hits nothing stays at the origin in both
		// arrays, which distorts the polygon.
		mRayPts = mPolyLine.positions;//vector3 information from editor
		mPts = new Vector3[mRayPts.Length];
		mPts2D = new Vector2[mRayPts.Length];
		for(int i=0; i<mRayPts.Length;i++)
		{
			Ray r = new Ray(mRayPts[i], Vector3.down);

			RaycastHit h;
			if(Physics.Raycast(r, out h,float.PositiveInfinity, mRaySurface))
			{
				Vector3 p = h.point;
				// Raised 10 units so the line is not clipped by terrain or water.
				p.y+=10f;//raise from terrain or water
				mPts[i] =p ;
				mPts2D[i] = new Vector2(p.x, p.z);
				//remove height for easier geometry determination
			}
		}
	}

	public bool IsWithinZone(Transform target)
	{
		if(target==null)	return false;

		return IsWithinZone(target.position);
	}

	public bool IsWithinZone(Vector3 pos)
	{
		Vector2 p = new Vector2(pos.x, pos.z);
		// Height is ignored, so a position at any altitude above the outline counts as inside.
		return Util.IsPointInPolygon(mPts2D, p);
	}

	//this has to go in lateupdate given the message order OnWillRenderObj 

	void LateUpdate()
	{
			// Resets the 3D camera every frame because other lines may set a different one. The
			// offset scrolls the texture at 5 units per second.
			VectorLine.SetCamera3D(mCamLine);
			//line anim
			mLine.textureOffset = Time.time * 5f;
	}

}
