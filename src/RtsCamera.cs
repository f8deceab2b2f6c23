using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The RTS scenes' camera: turns the camera contexts into pan, zoom and rotation of its
/// CameraPanRotZoomClamp, which keeps them within its limits. Input deltas are in pixels (pan),
/// pixels of pinch (zoom) and degrees (rotate).
/// </summary>
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(CameraPanRotZoomClamp))]
public class RtsCamera : MonoBehaviour
{
	/// <summary>
	/// The scale that keeps world-following UI the size of the world under the current zoom: 1 at
	/// the scene's zoom, larger when zoomed in.
	/// </summary>
	public static Vector3 CAM_SCALE_RELATIVE = Vector3.one;

	[SerializeField] float mPanVel = 0.01f;
	[SerializeField] float mZoomVel = 0.05f;
	[SerializeField] float mRotateVel = 0.05f;
	/// <summary>
	/// The intro starts at this part of the scene's zoom and zooms out to it.
	/// </summary>
	[SerializeField] float mIntroZoomStart = 0.5f;
	[SerializeField] float mIntroDuration = 1.5f;

	CameraPanRotZoomClamp mCamClamp;
	Camera mCam;
	float mZoomRef;
	float mPitchIso;

	float zoomCur { get { return mCam.isOrthoGraphic ? mCam.orthographicSize : mCam.fieldOfView; } }

	void Awake()
	{
		mCam = GetComponent<Camera>();
		mCamClamp = GetComponent<CameraPanRotZoomClamp>();
		// the world's range circles and drawn paths are lines for this camera
		LineRangeDisplay.CAMERA_TOP = ClickDrawPath.CAMERA_TOP = mCam;
		mZoomRef = zoomCur;
		mPitchIso = transform.eulerAngles.x;
		CAM_SCALE_RELATIVE = Vector3.one;
	}

	void LateUpdate()
	{
		float scale = mCam.isOrthoGraphic ? mZoomRef / zoomCur
			: Mathf.Tan(mZoomRef * 0.5f * Mathf.Deg2Rad) / Mathf.Tan(zoomCur * 0.5f * Mathf.Deg2Rad);
		CAM_SCALE_RELATIVE = new Vector3(scale, scale, scale);
	}

	public void InputContextProcess(InputContext<RTSInputContext> inputContext)
	{
		switch (inputContext.curContext)
		{
		case RTSInputContext.CAM_PAN:
			mCamClamp.Pan(inputContext.deltaMove * mPanVel);
			break;
		case RTSInputContext.CAM_ZOOM:
			mCamClamp.Zoom(inputContext.deltaRange * mZoomVel);
			break;
		case RTSInputContext.ROTATE:
			mCamClamp.Rotate(inputContext.deltaRange * mRotateVel);
			break;
		}
	}

	/// <summary>
	/// Starts zoomed in and zooms out to the scene's zoom, then calls onDone.
	/// </summary>
	public void IntroZoomOut(Action onDone)
	{
		StartCoroutine(IntroZoomOutRun(onDone));
	}

	IEnumerator IntroZoomOutRun(Action onDone)
	{
		float zoomEnd = zoomCur;
		float zoomStart = zoomEnd * mIntroZoomStart;
		for (float t = 0; t < mIntroDuration; t += Time.deltaTime)
		{
			mCamClamp.ZoomSet(Mathf.Lerp(zoomStart, zoomEnd, Mathf.SmoothStep(0f, 1f, t / mIntroDuration)));
			yield return null;
		}
		mCamClamp.ZoomSet(zoomEnd);
		if (onDone != null) onDone();
	}

	public void LookAt(Vector3 target)
	{
		mCamClamp.LookAt(target);
	}

	public void LookAtLerp(Vector3 target, float moveVel)
	{
		mCamClamp.LookAtLerp(target, moveVel);
	}

	/// <summary>
	/// Zooms by zoomVel per second for this frame; negative zooms out.
	/// </summary>
	public void ZoomVel(float zoomVel)
	{
		mCamClamp.Zoom(zoomVel * Time.deltaTime);
	}

	/// <summary>
	/// Looks straight down, or back at the scene's pitch, at the same ground point.
	/// </summary>
	public void ViewTopToggle(bool isViewTop)
	{
		Vector3 groundPt = transform.position + transform.forward * mCamClamp.forwardDistance;
		Vector3 eul = transform.eulerAngles;
		eul.x = isViewTop ? 90f : mPitchIso;
		transform.eulerAngles = eul;
		mCamClamp.LookAt(groundPt);
	}
}
