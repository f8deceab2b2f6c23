/*
 * Turns queued pan, rotate and zoom requests into eased camera motion and keeps the point the
 * camera looks at inside a rectangle on the XZ plane. Pan, Rotate and Zoom only add to pending
 * fields. LateUpdate applies them in the order pan, zoom, rotate; each step decays its pending
 * amount toward zero and raises a boundary flag. When the flag is set, a point along the view
 * direction at a smoothed ground distance is clamped, shrunk by the half view height, and the
 * camera is shifted by the same amount. The zoom level sets a weight that scales later Rotate and
 * Zoom input.
 */
using UnityEngine;

public class CameraPanRotZoomClamp : MonoBehaviour
{
	[SerializeField]
	private Vector2 mExtentsInUnits = new Vector2(100, 100);
	[SerializeField]
	private LayerMask mLayerSurface;
	[SerializeField]
	private int mOrthoSizeMin = 20;
	[SerializeField]
	private int mOrthoSizeMax = 60;
	[SerializeField]
	private int mFovMin = 15;
	[SerializeField]
	private int mFovMax = 90;
	
	private float mRotCamCur;
	private Vector2 mPanMovementCur = Vector2.zero;
	
	private float mOrthoSizeCur;
	private float mFovCur;
	/// <summary>
	/// Multiplies Rotate and Zoom input; UpdateZoom sets it from 0.5 at minimum zoom to 1 at
	/// maximum, so changes are slower when zoomed in.
	/// </summary>
	private float mUpdateWeight = 1;
	
	// Camera pan limiter stuff...
	private float mCamForwardDistForBoundTarget;
	private float mCamForwardDistForBound;
	
	/// <summary>
	/// Raised by any update step or by LookAtLerp, and cleared after one clamp pass, so the clamp
	/// runs only on frames where something moved.
	/// </summary>
	private bool mChkBoundry = false;
	private Transform mTransform;
	private Camera mCam;
	
	/// <summary>
	/// Pan sets this, and it keeps isOrientating true.
	/// </summary>
	private bool mLookAtUpdate = false;
	
	/// <summary>
	/// Hides Component.transform with the reference cached in Awake, so it is null before Awake
	/// runs.
	/// </summary>
	public Transform transform
	{
		get { return mTransform; }
	}
	
	public Camera camera
	{
		get { return mCam; }
	}
	
	public float deltaRot
	{
		get { return mRotCamCur; }
	}
	
	public Vector2 deltaPan
	{
		get { return mPanMovementCur; }
	}
	
	/// <summary>
	/// How far the camera's ortho size or field of view still is from the zoom target that
	/// UpdateZoom eases toward.
	/// </summary>
	public float deltaZoom
	{
		get
		{
			if(mCam.isOrthoGraphic)
				return Mathf.Abs(mCam.orthographicSize - mOrthoSizeCur);
			else
				return Mathf.Abs(mCam.fieldOfView - mFovCur);
		}
	}
	
	/// <summary>
	/// 0 at minimum zoom and 1 at maximum; for example, ortho size 40 with a range of 20..60 gives
	/// 0.5.
	/// </summary>
	public float zoomRatioCur
	{
		get 
		{
			if(mCam.isOrthoGraphic)
				return (mCam.orthographicSize - mOrthoSizeMin) / (mOrthoSizeMax - mOrthoSizeMin);
			else
				return (mCam.fieldOfView - mFovMin) / (mFovMax - mFovMin);
		}
	}
	
	public bool isOrientating
	{
		get 
		{
			float epsilon = 1e-2f;
			return deltaPan.sqrMagnitude > epsilon || 
				Mathf.Abs(deltaRot) > epsilon ||
				Mathf.Abs(deltaZoom) > epsilon ||
				mLookAtUpdate;
		}
	}
	
	public float forwardDistance
	{
		get { return mCamForwardDistForBoundTarget; }
	}
	
	void Awake()
	{
		mTransform = GetComponent<Transform>();
		mCam = GetComponent<Camera>();
		mCam.transparencySortMode = TransparencySortMode.Default;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Get the bounds of the floor so we can pan around the terrain...
		var r = new Ray(Vector3.up * 4000, Vector3.down);

		RaycastHit hit;
		float groundY = 0;
		if(Physics.Raycast(r, out hit, Mathf.Infinity, mLayerSurface))
			groundY = hit.point.y;
		
		// A downward ray from y 4000 finds the ground; on a miss, ground is taken as y 0.
		float difY = mTransform.position.y - groundY;
		
		float camRotEulX = mTransform.rotation.eulerAngles.x;
		
		// Slant distance to the ground is height over the sine of the pitch; for example, a height
		// of 50 at a pitch of 30 degrees gives 100.
		mCamForwardDistForBoundTarget = (difY) / Mathf.Sin (camRotEulX * Mathf.Deg2Rad);
		mCamForwardDistForBound = mCamForwardDistForBoundTarget;

		mOrthoSizeCur = mCam.orthographicSize;
		mFovCur = mCam.fieldOfView;
	}
	
	// Changing to late update so that hopefully the update isn't behind this one
	// Thus, maybe it won't cause weird stuttering.
	void LateUpdate ()
	{
		UpdatePan();
		UpdateZoom();
		UpdateRotate();
		
		if(mChkBoundry)
		{
			float camForwardDistLerpVel = Time.deltaTime * 2f;
			
			mCamForwardDistForBound = Mathf.Lerp(mCamForwardDistForBound, mCamForwardDistForBoundTarget, camForwardDistLerpVel);
			// Half the visible height at the look distance; for example, a distance of 100 with a
			// 60 degree field of view gives about 57.7.
			float hei = mCam.isOrthoGraphic ? mCam.orthographicSize : mCamForwardDistForBound * Mathf.Tan(mCam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dirOffset = mTransform.forward * mCamForwardDistForBound;
			Vector3 pos = mTransform.position + dirOffset;
			Debug.DrawLine(mTransform.position, pos);

			float hExt = mExtentsInUnits.x;
			float vExt = mExtentsInUnits.y;
			// Shrinking the extents by the half height keeps the visible area, not just its
			// centre, inside the rectangle.
			pos.x = Mathf.Clamp(pos.x, -hExt + hei, hExt - hei);
			pos.z = Mathf.Clamp(pos.z, -vExt + hei, vExt - hei);

			// Moving the camera by the same offset as the clamped point keeps its rotation and its
			// distance to the point.
			mTransform.position = pos - dirOffset;
		
			mChkBoundry = false;
		}
	}
	
	public void LookAt(Vector3 targetPos)
	{
		mTransform.position = LookAtEval(targetPos);
	}
	
	/// <summary>
	/// Degrees around the vertical axis, added up until UpdateRotate spends them.
	/// </summary>
	public void Rotate(float deltaRot)
	{
		if(!enabled)
			return;
		
		mRotCamCur += deltaRot * mUpdateWeight;

	}
	
	public void Pan(Vector2 deltaMove, float panVel = 1)
	{ 
		if(!enabled)
			return;
		
		// A hit refreshes the target ground distance used for clamping and rotation; on a miss the
		// old value is kept.
		Ray r = new Ray(mTransform.position, mTransform.forward);
		RaycastHit hit;
		float forwardDist = mCamForwardDistForBound;
		if (Physics.Raycast(r, out hit, Mathf.Infinity, mLayerSurface))
		{
			forwardDist = hit.distance;
			mCamForwardDistForBoundTarget = forwardDist;
		}
		
		mPanMovementCur += deltaMove;
		
		mLookAtUpdate = true;
	}
	
	public void ZoomSet(float zoom)
	{
		if(mCam.isOrthoGraphic)
		{
			zoom = Mathf.Clamp(zoom, mOrthoSizeMin, mOrthoSizeMax);
			mCam.orthographicSize = zoom;
			mOrthoSizeCur = zoom;
		}
		else
		{
			zoom = Mathf.Clamp(zoom, mFovMin, mFovMax);
			mFovCur = zoom;
			mCam.fieldOfView = zoom;
		}
		
	}
	
	public void Zoom(float deltaZoom)
	{
		if(!enabled)
			return;
		
		if(mCam.isOrthoGraphic)
		{
			// Subtracting means a positive delta zooms in, with a smaller size or field of view.
			mOrthoSizeCur -= deltaZoom * mUpdateWeight;
			mOrthoSizeCur = Mathf.Clamp(mOrthoSizeCur, mOrthoSizeMin, mOrthoSizeMax);
		}
		else
		{
			mFovCur -= deltaZoom * mUpdateWeight;
			mFovCur = Mathf.Clamp(mFovCur, mFovMin, mFovMax);
		}
	}
	
	private void UpdateRotate()
	{
		// Orbits around the ground point in front of the camera, then decays the pending angle by
		// a factor of 5 times deltaTime per frame.
		if(Mathf.Abs(mRotCamCur) >= 0.01f)
		{
			
			Vector3 dirOffset = mTransform.forward * mCamForwardDistForBoundTarget;
			Vector3 pos = mTransform.position + dirOffset;
			
			mTransform.RotateAround(pos, Vector3.up, mRotCamCur);
		
			mRotCamCur = Mathf.Lerp(mRotCamCur, 0, Time.deltaTime * 5);
			
			mChkBoundry = true;
		}
	}
	
	private void UpdatePan()
	{
		if(Mathf.Abs(mPanMovementCur.x) >= 0.01f || 
			Mathf.Abs(mPanMovementCur.y) >= 0.01f)
		{
			// X pans along the camera's local right; Y pans along forward with the pitch removed,
			// so panning never changes height. Both are negated, so the camera moves against the
			// drag.
			mTransform.Translate(-new Vector3(mPanMovementCur.x, 0, 0), Space.Self);
			
			Vector3 vecEul = mTransform.rotation.eulerAngles;
			vecEul.x = 0;
			Quaternion rot = Quaternion.Euler(vecEul);
			Vector3 lt = rot * new Vector3(0, 0, mPanMovementCur.y);
			mTransform.Translate(-lt, Space.World);
			
			
			mPanMovementCur = Vector2.Lerp(mPanMovementCur, Vector2.zero, Time.deltaTime * 5);
			
			mChkBoundry = true;
		}
	}
	
	private void UpdateZoom()
	{
		// Eases the camera toward the zoom target; the weight is 0.5 plus half the zoom ratio, so
		// a field of view of 52.5 in 15..90 gives 0.75.
		if(deltaZoom < 1e-2f)
			return;
		
		// This weight means that when the camera is zoomed out to max,
		// the pan speed will be a bit faster.
		float zoomAlpha = 0.5f;
		float zoomInvAlpha = 1 - zoomAlpha;
		
		if(mCam.isOrthoGraphic)
		{
			float orthoScaleCur = Mathf.Lerp(mCam.orthographicSize, mOrthoSizeCur, Time.deltaTime * 5);
			mCam.orthographicSize = orthoScaleCur;
			mUpdateWeight = zoomAlpha + (orthoScaleCur - mOrthoSizeMin) / (mOrthoSizeMax - mOrthoSizeMin) * zoomInvAlpha;
		}
		else
		{
			float fovCur = Mathf.Lerp(mCam.fieldOfView, mFovCur, Time.deltaTime * 5);
			mCam.fieldOfView = fovCur;
			mUpdateWeight = zoomAlpha + (fovCur - mFovMin) / (mFovMax - mFovMin) * zoomInvAlpha;
		}
		
		mUpdateWeight = Mathf.Clamp01(mUpdateWeight);
		
		mChkBoundry = true;
	}
	
	/// <summary>
	/// Returns true once the squared distance to the goal is at most 10, about 3.16 units, or when
	/// the component is disabled.
	/// </summary>
	public bool LookAtLerp(Vector3 target, float vel)
	{
		if(!enabled)
			return true;
		
		Vector3 lookAtPt = LookAtEval(target);
		mTransform.position = Vector3.Lerp(mTransform.position, lookAtPt, vel * Time.smoothDeltaTime);

		float dist = (mTransform.position - lookAtPt).sqrMagnitude;
		
		mChkBoundry = true;
		
		// Returns whether we have began slowly moving to next spot..
		return (dist <= 10);
	}
	
	/// <summary>
	/// Finds the camera position whose forward ray passes through the target, keeping the current
	/// rotation and height.
	/// </summary>
	private Vector3 LookAtEval(Vector3 targetPos)
	{
		float posY = mTransform.position.y - targetPos.y;
		float camRotEulX = mTransform.rotation.eulerAngles.x;
		
		float hyp = posY / Mathf.Sin(camRotEulX * Mathf.Deg2Rad);
		Vector3 dirOffset = -mTransform.forward * hyp;
		return targetPos + dirOffset;
	}
}
