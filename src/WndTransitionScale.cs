/*
 * Scales the window uniformly by a curve picked by index from a CurveCollection, evaluated at the
 * ratio. The ratio is flipped for the out-transition.
 */
using UnityEngine;

public class WndTransitionScale : WndTransitionEffect {
	[SerializeField] CurveCollection mCurves;
	[SerializeField] int mCurveIdx;

	int mLayerOri;
	Transform[] mChilds;

	public override void OnInit () {}

	public override void OnTransitionBegin (bool transIn) {}

	public override void OnTransitionUpdate(bool transIn, float curRatio) {
		if (!transIn) {
			curRatio = 1f-curRatio;
		}
		var curve = mCurves.CurveGet(mCurveIdx);
		float scale = curve.Evaluate(curRatio);
		mTransform.localScale = new Vector3(scale, scale, scale);
	}

	public override void OnTransitionEnd(bool transIn) {
		// Sets the scale back to one, since the final update stops short of ratio 1.
		mTransform.localScale = Vector3.one;
	}
}
