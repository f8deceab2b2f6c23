/*
 * Base class for effects driven by WndTransition. WndTransition calls Init from its Awake, and
 * Init caches the transform and the tk2d camera before OnInit runs. After that come Begin, one
 * Update per frame with the ratio, and End.
 */
using UnityEngine;

[RequireComponent(typeof(WndTransition))]
public abstract class WndTransitionEffect : MonoBehaviour {
	protected Transform mTransform;
	protected tk2dCamera mUiCam;

	public virtual void Init () {
		mTransform = GetComponent<Transform>();
		mUiCam = tk2dCamera.Instance;
		OnInit();
	}

	public abstract void OnInit ();

	public abstract void OnTransitionBegin (bool transIn);

	public abstract void OnTransitionUpdate (bool transIn, float curRatio);

	public abstract void OnTransitionEnd (bool transIn);
}
