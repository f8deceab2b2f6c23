/*
 * Runs a window's in or out transition over mDuration seconds. It disables the window's colliders
 * during the transition and sends an eased 0-to-1 ratio to each WndTransitionEffect and to
 * subscribers every frame. When it ends, it restores the colliders' earlier enabled states and
 * deactivates the window after an out-transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WndTransition : MonoBehaviour {
	[SerializeField] float mDuration = 1f;

	public event Action<bool> mOnTransitionBegin;
	public event Action<bool, float> mOnTransitionUpdate;
	public event Action<bool> mOnTransitionEnd;

	Transform mTransform;
	bool mIsTransitioning = false;

	WndTransitionEffect[] mTransitions;
	List<Collider> mColliders;
	/// <summary>
	/// Kept index for index with mColliders.
	/// </summary>
	List<bool> mColliderPrevStates;

	Vector3 mOriPosLocal = Vector3.zero;

	/// <summary>
	/// Hides Component.transform with the transform cached in Awake.
	/// </summary>
	public Transform transform {
		get { return mTransform; }
	}

	void Awake () {
		mTransform = GetComponent<Transform>();
		mTransitions = GetComponentsInChildren<WndTransitionEffect>();
		var cols = GetComponentsInChildren<Collider>(true);
		mColliders = new List<Collider>(cols);
		mColliderPrevStates = new List<bool>(new bool[cols.Length]);
		foreach (var child in mTransitions) {
			// Effects get their setup from this Awake.
			child.Init();
		}
	}

	/// <summary>
	/// Adds colliders that are not yet tracked, recording whether each one is enabled now.
	/// </summary>
	public void UiItmAdd (Collider[] col) {
		for (int i=0; i<col.Length; ++i) {
			if (!mColliders.Contains(col[i])) {
				mColliders.Add(col[i]);
				mColliderPrevStates.Add(col[i].enabled);
			}
		}
	}

	public void StartTransition (bool transIn) {
		// A call made while a transition is running is ignored, not queued.
		if (mIsTransitioning)
			return;

		gameObject.SetActive(true);
		for (int i=0; i<mColliders.Count; ++i) {
			mColliderPrevStates[i] = mColliders[i].enabled;
			mColliders[i].enabled = false;
		}

		mOriPosLocal = mTransform.localPosition;
		if (mOnTransitionBegin != null) {
			mOnTransitionBegin(transIn);
		}

		mIsTransitioning = true;
		StartCoroutine(OnTransition(transIn));
	}

	IEnumerator OnTransition (bool transIn) {
		float time = 0f;
		mTransform.localScale = Vector3.one;
		mTransform.localRotation = Quaternion.identity;
		mTransform.localPosition = mOriPosLocal;

		foreach (var curTrans in mTransitions) {
			curTrans.OnTransitionBegin(transIn);
		}

		while (time < 1f) {
			// Sine ease: time 0.5 gives 0.5; the loop ends once time reaches 1, so the last ratio
			// sent is just under 1.
			float alpha = ( Mathf.Sin(Mathf.PI*time-Mathf.PI*0.5f) + 1 )*0.5f;
			// Time advances by smoothDeltaTime / mDuration, e.g. 0.5 s at 60 fps adds about 0.033
			// per frame, about 30 frames.
			float curTime = Time.smoothDeltaTime * 1f/mDuration;

			if (mOnTransitionUpdate != null) {
				mOnTransitionUpdate(transIn, alpha);
			}

			foreach (var curTrans in mTransitions) {
				curTrans.OnTransitionUpdate(transIn, alpha);
			}
			time += curTime;
			yield return null;
		}

		foreach (var curTrans in mTransitions) {
			curTrans.OnTransitionEnd(transIn);
		}
		for (int i=0; i<mColliders.Count; ++i) {
			mColliders[i].enabled = mColliderPrevStates[i];
		}

		mIsTransitioning = false;
		if (mOnTransitionEnd != null) {
			mOnTransitionEnd(transIn);
		}
		if (!transIn) {
			gameObject.SetActive(false);
		}
	}
}
