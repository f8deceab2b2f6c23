using System;
using UnityEngine;

/// <summary>
/// Turns the touches of each frame into one gesture state. One finger: HOLD_BEGIN while down and
/// still, DRAG_BEGIN once it has moved past DRAG_DIST_MIN pixels, DRAG after, DROP when it lifts
/// after a drag, else TAP (or HOLD_RELEASE after TAP_TIME_MAX seconds). Two fingers: TOUCH2BEGIN
/// until they have moved past GESTURE_DIST_MIN pixels, then the strongest motion of the two, a
/// DOUBLE_DRAG (pan), PINCH or ROTATE, is kept until every finger is up; lifting after a fast
/// double drag gives TOUCH2SWIPE and mOnSwipe.
/// </summary>
public class InputFilterTouch
{
	public enum TOUCH_STATE
	{
		IDLE,
		HOLD_BEGIN,
		DRAG_BEGIN,
		DRAG,
		DROP,
		DOUBLE_DRAG,
		ROTATE,
		PINCH,
		HOLD_RELEASE,
		TAP,
		TOUCH2SWIPE,
		TOUCH2BEGIN,
	}

	const float DRAG_DIST_MIN = 10f;
	const float GESTURE_DIST_MIN = 10f;
	const float TAP_TIME_MAX = 0.3f;
	/// <summary>
	/// Pixels per second of the two fingers' centre, averaged over the last frames.
	/// </summary>
	const float SWIPE_VEL_MIN = 500f;

	/// <summary>
	/// The swipe velocity in pixels per second.
	/// </summary>
	public event Action<Vector2> mOnSwipe;

	public float velPinch { get; set; }
	public float velRotate { get; set; }
	public float velDrag { get; set; }

	TOUCH_STATE mState = TOUCH_STATE.IDLE;
	Vector2 mPos0, mPos1, mPos0Prev, mPos1Prev, mPosStart, mMidStart, mDirStart, mDeltaMove;
	float mDeltaRange;
	float mTouchTime;
	int mCountPrev;
	bool mIsTouch2;
	DeltaSample mSwipeVel = new DeltaSample(5);

	public TOUCH_STATE curState { get { return mState; } }
	/// <summary>
	/// The first finger's position, kept after it lifts.
	/// </summary>
	public Vector2 tp0Pos { get { return mPos0; } }
	public Vector2 deltaMove { get { return mDeltaMove; } }
	/// <summary>
	/// PINCH: the change of distance between the fingers in pixels (spreading is positive);
	/// ROTATE: the change of their angle in degrees (counter-clockwise is positive).
	/// </summary>
	public float deltaRange { get { return mDeltaRange; } }

	bool isTouch1 { get { return mState == TOUCH_STATE.HOLD_BEGIN || isDragging; } }
	bool isDragging { get { return mState == TOUCH_STATE.DRAG_BEGIN || mState == TOUCH_STATE.DRAG; } }

	public void Update()
	{
		// Ended and cancelled touches are already up; their position is still the last one.
		int count = 0;
		for (int i = 0; i < Input.touchCount && count < 2; ++i)
		{
			Touch t = Input.GetTouch(i);
			if (count == 0) mPos0 = t.position; else mPos1 = t.position;
			if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) count++;
		}
		mDeltaMove = Vector2.zero;
		mDeltaRange = 0;

		if (count == 0)
			Release();
		else if (count == 1 && !mIsTouch2)
			Touch1();
		else if (count >= 2)
			Touch2(mCountPrev < 2);
		// a finger left over from a two-finger gesture keeps its state, without deltas, until it
		// lifts too

		mCountPrev = count;
		mPos0Prev = mPos0;
		mPos1Prev = mPos1;
	}

	void Release()
	{
		if (mIsTouch2)
		{
			mIsTouch2 = false;
			mState = TOUCH_STATE.IDLE;
			Vector2 vel = mSwipeVel.Average();
			if (vel.magnitude >= SWIPE_VEL_MIN)
			{
				mState = TOUCH_STATE.TOUCH2SWIPE;
				if (mOnSwipe != null) mOnSwipe(vel);
			}
		}
		else if (isDragging)
			mState = TOUCH_STATE.DROP;
		else if (mState == TOUCH_STATE.HOLD_BEGIN)
			mState = mTouchTime < TAP_TIME_MAX ? TOUCH_STATE.TAP : TOUCH_STATE.HOLD_RELEASE;
		else
			mState = TOUCH_STATE.IDLE;
	}

	void Touch1()
	{
		if (!isTouch1)
		{
			mState = TOUCH_STATE.HOLD_BEGIN;
			mPosStart = mPos0;
			mTouchTime = 0;
			return;
		}
		mTouchTime += Time.deltaTime;
		if (isDragging)
			mState = TOUCH_STATE.DRAG;
		else if ((mPos0 - mPosStart).magnitude > DRAG_DIST_MIN)
			mState = TOUCH_STATE.DRAG_BEGIN;
		if (isDragging)
			mDeltaMove = (mPos0 - mPos0Prev) * velDrag;
	}

	void Touch2(bool isFingerNew)
	{
		if (!mIsTouch2 && isDragging)
		{
			// a drag under way is dropped first, so every DRAG_BEGIN ends with a DROP
			mState = TOUCH_STATE.DROP;
			return;
		}
		Vector2 dir = mPos1 - mPos0, dirPrev = mPos1Prev - mPos0Prev;
		Vector2 mid = (mPos0 + mPos1) * 0.5f, midPrev = (mPos0Prev + mPos1Prev) * 0.5f;
		if (!mIsTouch2 || isFingerNew)
		{
			if (!mIsTouch2) mState = TOUCH_STATE.TOUCH2BEGIN;
			mIsTouch2 = true;
			mSwipeVel.Clear();
			mMidStart = mid;
			mDirStart = dir;
			return;
		}

		if (mState == TOUCH_STATE.TOUCH2BEGIN)
		{
			// each motion since the fingers landed, as the distance a finger travelled for it
			float pan = (mid - mMidStart).magnitude;
			float pinch = Mathf.Abs(dir.magnitude - mDirStart.magnitude) * 0.5f;
			float rot = Mathf.Abs(AngleGet(mDirStart, dir)) * Mathf.Deg2Rad * dir.magnitude * 0.5f;
			if (Mathf.Max(pan, pinch, rot) < GESTURE_DIST_MIN)
				return;
			if (pan >= pinch && pan >= rot) mState = TOUCH_STATE.DOUBLE_DRAG;
			else if (pinch >= rot) mState = TOUCH_STATE.PINCH;
			else mState = TOUCH_STATE.ROTATE;
		}

		switch (mState)
		{
		case TOUCH_STATE.DOUBLE_DRAG:
			mDeltaMove = (mid - midPrev) * velDrag;
			// a stop before lifting is no swipe
			if (mid == midPrev) mSwipeVel.Clear();
			else mSwipeVel.Add((mid - midPrev) / Time.deltaTime);
			break;
		case TOUCH_STATE.PINCH:
			mDeltaRange = (dir.magnitude - dirPrev.magnitude) * velPinch;
			break;
		case TOUCH_STATE.ROTATE:
			mDeltaRange = AngleGet(dirPrev, dir) * velRotate;
			break;
		}
	}

	static float AngleGet(Vector2 from, Vector2 to)
	{
		return Mathf.DeltaAngle(Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg);
	}
}
