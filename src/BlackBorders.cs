using System;
using UnityEngine;

/// <summary>
/// The cinematic bars: SlideIn moves the top bar down and the bottom bar up by mSlideDist from
/// where the scene put them, SlideOut moves them back; onDone is called when the slide ends (at
/// once when they are already there). A new slide replaces the one under way and its onDone.
/// </summary>
public class BlackBorders : MonoBehaviour
{
	[SerializeField] Transform mBorderTop;
	[SerializeField] Transform mBorderBottom;
	[SerializeField] float mSlideDist = 80f;
	[SerializeField] float mSlideTime = 0.5f;

	Vector3 mTopOut, mBottomOut;
	/// <summary>
	/// 0: out, 1: in.
	/// </summary>
	float mRatio, mRatioTarget;
	Action mOnDone;

	public bool isSliding { get { return mRatio != mRatioTarget; } }

	void Awake()
	{
		mTopOut = mBorderTop.localPosition;
		mBottomOut = mBorderBottom.localPosition;
	}

	public void SlideIn(Action onDone = null) { Slide(1f, onDone); }

	public void SlideOut(Action onDone = null) { Slide(0f, onDone); }

	void Slide(float ratioTarget, Action onDone)
	{
		mRatioTarget = ratioTarget;
		mOnDone = onDone;
		if (!isSliding) Done();
	}

	void Update()
	{
		if (!isSliding) return;
		mRatio = Mathf.MoveTowards(mRatio, mRatioTarget, Time.deltaTime / mSlideTime);
		float offset = Mathf.SmoothStep(0f, mSlideDist, mRatio);
		mBorderTop.localPosition = mTopOut + Vector3.down * offset;
		mBorderBottom.localPosition = mBottomOut + Vector3.up * offset;
		if (!isSliding) Done();
	}

	void Done()
	{
		Action onDone = mOnDone;
		mOnDone = null;
		if (onDone != null) onDone();
	}
}
