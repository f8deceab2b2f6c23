/*
 * Slides the window across the screen horizontally. In: it moves from just past the left screen
 * edge to its starting local x. Out: it moves from there to just past the right edge. Begin picks
 * the start and distance, and Update moves along them with an exponential ease-out.
 */
using UnityEngine;

public class WndTransitionSlide : WndTransitionEffect {
	[SerializeField] tk2dSlicedSprite mSpriteBase;

	float mStartPos;
	float mDelta;

	Vector3 mOriPosLocal = Vector3.zero;

	public override void OnInit () {
		mOriPosLocal = mTransform.localPosition;
	}

	public override void OnTransitionBegin (bool transIn) {
		// With a centered anchor, half the width is the distance to the sprite's far edge; with a
		// left or right anchor it is the full width or 0, depending on which edge leads.
		float dimX = mSpriteBase.dimensions.x*0.5f;
		switch (mSpriteBase.anchor) {
			case tk2dBaseSprite.Anchor.LowerLeft:
			case tk2dBaseSprite.Anchor.MiddleLeft:
			case tk2dBaseSprite.Anchor.UpperLeft: {
				if (transIn) {
					dimX = mSpriteBase.dimensions.x;
				}
				else {
					dimX = 0;
				}
			} break;
			case tk2dBaseSprite.Anchor.LowerRight:
			case tk2dBaseSprite.Anchor.MiddleRight:
			case tk2dBaseSprite.Anchor.UpperRight: {
				if (transIn) {
					dimX = 0;
				}
				else {
					dimX = mSpriteBase.dimensions.x;
				}
			} break;
		}

		var screenRect = mUiCam.ScreenExtents;
		float offsetX = mSpriteBase.CurrentSprite.texelSize.x*dimX;
		Vector3 localPosEnd = mOriPosLocal;
		if (transIn) {
			mStartPos = (screenRect.xMin-offsetX);
			mDelta = localPosEnd.x - mStartPos;
		}
		else {
			localPosEnd.x = screenRect.xMax + offsetX;
			mStartPos = mOriPosLocal.x;
		}
		mDelta = localPosEnd.x - mStartPos;
	}

	public override void OnTransitionUpdate(bool transIn, float curRatio) {
		// Same ease-out as the skew effect: ratio 0 gives 0.008 and ratio 1 gives about 1.001, so
		// the window ends near its target.
		curRatio = -Mathf.Exp(-curRatio*5.0f) + 1.008f;

		var localPos = mTransform.localPosition;
		localPos.x = mStartPos + (curRatio*mDelta);
		mTransform.localPosition = localPos;

		if (transIn) {
			curRatio = Util.CalcRelativeRatio(0.6f,1f,curRatio);
		}
		else {
			curRatio = Util.CalcRelativeRatio(0f,0.75f,curRatio);
		}
	}

	public override void OnTransitionEnd(bool transIn) {
	}
}
