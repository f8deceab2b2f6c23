/*
 * Spins the window about z. It unwinds two full turns on the way in and winds them up on the way
 * out.
 */
using UnityEngine;

public class WndTransitionRotate : WndTransitionEffect {
	public override void OnInit () {}

	public override void OnTransitionBegin (bool transIn) {
		mTransform.localRotation = Quaternion.identity;
	}

	public override void OnTransitionUpdate(bool transIn, float curRatio) {
		float fullRot = 720f;
		if (!transIn) {
			curRatio = 1f - curRatio;
		}
		// In: ratio 0 gives 720 degrees and ratio 1 gives 0. Out: the ratio is flipped, so the
		// spin goes from 0 to 720 degrees.
		mTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, (1f-curRatio)*fullRot));
	}

	public override void OnTransitionEnd(bool transIn) {
		mTransform.localRotation = Quaternion.identity;
	}
}
