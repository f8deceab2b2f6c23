/*
 * Fades the alpha of every tk2d sprite and text mesh under the window, including inactive ones.
 * The in-transition goes from 0 to 1, and the out-transition from 1 to 0.
 */
using UnityEngine;

public class WndTransitionFade : WndTransitionEffect {
	tk2dBaseSprite[] mSprites;
	tk2dTextMesh[] mText;

	public override void OnInit () {
		mSprites = GetComponentsInChildren<tk2dBaseSprite>(true);
		mText = GetComponentsInChildren<tk2dTextMesh>(true);
	}

	public override void OnTransitionBegin (bool transIn) {
		float alpha = transIn ? 0 : 1;
		AlphaSet(alpha);
	}

	public override void OnTransitionUpdate(bool transIn, float curRatio) {
		if (!transIn) {
			curRatio = 1f-curRatio;
		}
		AlphaSet(curRatio);
	}

	public override void OnTransitionEnd(bool transIn) {
		// Sets the final alpha exactly, since the last update stops short of ratio 1.
		float alpha = transIn ? 1 : 0;
		AlphaSet(alpha);
	}

	void AlphaSet (float alpha) {
		for (int i=0; i<mSprites.Length; ++i) {
			var spr = mSprites[i];
			var col = spr.color;
			col.a = alpha;
			spr.color = col;
		}
		for (int i=0; i<mText.Length; ++i) {
			var txt = mText[i];
			var col = txt.color;
			col.a = alpha;
			txt.color = col;
			// The text mesh only shows the new color after Commit.
			txt.Commit();
		}
	}
}
