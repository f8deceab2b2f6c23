/*
 * Makes the range circle trail a moving object smoothly. Once the object has moved more than
 * mDeltaPosUpdate, a target circle is projected a quarter second ahead along its velocity. Later
 * frames then ease the drawn points toward that target.
 */
using UnityEngine;

public class LineRangeDisplayFollow : LineRangeDisplay
{
	[SerializeField] private float mDeltaPosUpdate = 2;

	[SerializeField] private IMovable mMovable;
	private bool mUpdateDraw = false;

	private Vector3 mPosPrev = Vector3.zero;
	private Vector3[] mCurPts;
	private Vector3[] mNewPts;

	void Awake()
	{
		mMovable = transform.root.GetComponent(typeof(IMovable)) as IMovable;
	}

	protected override void Start()
	{
		base.Start();
		mPosPrev = mTransform.position;
	}

	protected override void OnDraw(Vector3[] projectedPts)
	{
		// Keeps the very array the line was drawn with, so the lerp below edits it in place.
		mCurPts = projectedPts;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (mLine == null || !mLine.active) return;

		float sqrDist = (mTransform.position - mPosPrev).sqrMagnitude;
		if (sqrDist > mDeltaPosUpdate * mDeltaPosUpdate)
		{
			mNewPts = CirclePtProject(mTransform.position + mMovable.velocity * 0.25f, mRange);
			mPosPrev = mTransform.position;
			mUpdateDraw = true;
		} else if (mNewPts != null && mUpdateDraw)
		{
			Vector3 prevFirstPt = mCurPts[0];
			for (int i = 0; i < mCurPts.Length; ++i)
			{
				mCurPts[i] = Vector3.Lerp(mCurPts[i], mNewPts[i], Time.deltaTime * (mMovable.speedMax / mDeltaPosUpdate));
			}
			// Easing stops once the first point moves less than about 0.03 units in a frame; at
			// zero speed the target is recentered on the object.
			mUpdateDraw = (mCurPts[0] - prevFirstPt).sqrMagnitude > 1e-3f;

			if (mMovable.speedCur == 0)
			{
				mNewPts = CirclePtProject(mTransform.position, mRange);
			}
			mLine.MakeSpline(mCurPts, true);
			mLine.Draw3D();
		}
	}
}
