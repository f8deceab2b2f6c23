using UnityEngine;

/// <summary>
/// The mouse counterpart of InputFilterTouch. Left button: HOLD_BEGIN while down and still,
/// DRAG_BEGIN once moved past DRAG_DIST_MIN pixels, DRAG after, DROP on release after a drag,
/// else RELEASE. A right button drag is DRAG2.
/// </summary>
public class InputFilter
{
	public enum INPUT_STATE
	{
		IDLE,
		HOLD_BEGIN,
		DRAG_BEGIN,
		DRAG,
		DROP,
		DRAG2,
		RELEASE,
	}

	const float DRAG_DIST_MIN = 10f;

	INPUT_STATE mState = INPUT_STATE.IDLE;
	Vector2 mPosCur, mPosPrev, mPosStart, mMoveDelta;

	public float dragVel { get; set; }
	public INPUT_STATE curState { get { return mState; } }
	public Vector2 scrnPosCur { get { return mPosCur; } }
	public Vector2 scrnMoveDelta { get { return mMoveDelta; } }

	public void Update()
	{
		mPosPrev = mPosCur;
		mPosCur = Input.mousePosition;
		mMoveDelta = Vector2.zero;
		bool isDragging = mState == INPUT_STATE.DRAG_BEGIN || mState == INPUT_STATE.DRAG;

		if (Input.GetMouseButton(0))
		{
			if (mState != INPUT_STATE.HOLD_BEGIN && !isDragging)
			{
				mState = INPUT_STATE.HOLD_BEGIN;
				mPosStart = mPosCur;
				return;
			}
			if (isDragging)
				mState = INPUT_STATE.DRAG;
			else if ((mPosCur - mPosStart).magnitude > DRAG_DIST_MIN)
				mState = INPUT_STATE.DRAG_BEGIN;
		}
		else if (Input.GetMouseButton(1))
			mState = INPUT_STATE.DRAG2;
		else if (isDragging)
			mState = INPUT_STATE.DROP;
		else if (mState == INPUT_STATE.HOLD_BEGIN)
			mState = INPUT_STATE.RELEASE;
		else
			mState = INPUT_STATE.IDLE;

		if (mState == INPUT_STATE.DRAG_BEGIN || mState == INPUT_STATE.DRAG || mState == INPUT_STATE.DRAG2)
			mMoveDelta = (mPosCur - mPosPrev) * dragVel;
	}
}
