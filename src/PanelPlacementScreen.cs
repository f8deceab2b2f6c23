/*
 * Places a sliced-sprite panel beside a target point on the tk2d screen and shows an arrow on the
 * panel edge that faces that point. Setting position moves the container, which holds the target
 * point, then runs PosUpdate. PosUpdate offsets this panel within the container by the stored
 * anchor, then picks a side with the most screen room and stores the new anchor. It then clamps
 * the panel to the screen and places the matching arrow. The panel's origin is its top-left
 * corner: it extends right by its width and down by its height.
 */
using UnityEngine;

public class PanelPlacementScreen : MonoBehaviour {
	[SerializeField] tk2dSlicedSprite mSprite;
	[SerializeField] Transform mContainer;
	[SerializeField] Vector2 mOffset;

	/// <summary>
	/// Indexed by INDICATOR values, so the array order must match TOP, BOT, LEFT, RIGHT.
	/// </summary>
	[EnumArrayMap(typeof(INDICATOR))]
	[SerializeField] tk2dSprite[] mIndicators;

	Transform		mTrans;

	/// <summary>
	/// Offset of the panel's top-left corner from the target point, negated when applied; chosen by
	/// the last PosUpdate.
	/// </summary>
	Vector3 	mPosAnchor;
	Vector2 	mSizeInWorld;

	enum INDICATOR {
		TOP,
		BOT,
		LEFT,
		RIGHT
	}

	public Vector2 sizeInWorldUnits {
		get { return mSizeInWorld; }
	}

	public Vector3 position {
		set {
			Vector3 posLocal = mContainer.position;
			posLocal.x = value.x;
			posLocal.y = value.y;
			mContainer.position = posLocal;
			// Each pass applies the anchor stored by the previous pass and then picks a new one,
			// so the second call applies the anchor that fits this new position.
			PosUpdate();
			PosUpdate();
		}
	}

	void Awake () {
		mTrans = transform;
	}

	public void PosUpdate () {
		Vector3 posLocal = mTrans.localPosition;
		posLocal.x = -mPosAnchor.x;
		posLocal.y = -mPosAnchor.y;
		mTrans.localPosition = posLocal;

		// calculate size in world units
		var dim = mSprite.dimensions;
		var texelSize = mSprite.CurrentSprite.texelSize;
		// World size is pixel dimensions times the sprite's texel size, e.g. 200x80 at 0.01 gives
		// 2x0.8.
		mSizeInWorld = new Vector2(dim.x*texelSize.x, dim.y*texelSize.y);
		Debug.DrawLine(mTrans.position, mTrans.position + new Vector3(mSizeInWorld.x, 0, 0), Color.red);
		Debug.DrawLine(mTrans.position, mTrans.position + new Vector3(0, -mSizeInWorld.y, 0), Color.yellow);

		// tentative anchor x,y
		INDICATOR indicator = INDICATOR.TOP;
		var screenRect = tk2dCamera.Instance.ScreenExtents;
		Vector3 screenCenter = mContainer.position;

		// Near the vertical middle of the screen the panel goes beside the point; otherwise it
		// goes above or below.
		bool withinThreshold = WithinVerticalThreshold();
		if (withinThreshold) {
			float deltaXLeft = Mathf.Abs(screenRect.x-screenCenter.x);
			float deltaXRight = (screenRect.x+screenRect.width) - screenCenter.x;

			Debug.DrawLine(screenCenter, new Vector3(screenRect.xMin, 0, 0), Color.white);
			Debug.DrawLine(screenCenter, new Vector3(screenRect.xMax, 0, 0), Color.cyan);

			float vertOffset = -sizeInWorldUnits.y * 0.5f;
			// More room on the left puts the panel there: local x becomes -(width + offset.x), and
			// local y becomes height/2 so the point meets the panel's vertical middle.
			if (deltaXLeft > deltaXRight) {
				mPosAnchor = new Vector2(sizeInWorldUnits.x + mOffset.x, vertOffset);
				indicator = INDICATOR.RIGHT;
			}
			else {
				mPosAnchor = new Vector2(0f - mOffset.x, vertOffset);
				indicator = INDICATOR.LEFT;
			}
		}
		else {
			float deltaYTop = (screenRect.y+screenRect.height) - screenCenter.y;
			float deltaYBot = Mathf.Abs(screenRect.y-screenCenter.y);

			Debug.DrawLine(screenCenter, new Vector3(0, screenRect.yMin, 0), Color.white);
			Debug.DrawLine(screenCenter, new Vector3(0, screenRect.yMax, 0), Color.cyan);

			float horzOffset = sizeInWorldUnits.x * 0.5f;
			// More room above puts the panel above the point with its bottom edge offset.y clear,
			// so the arrow sits on the bottom edge; otherwise the panel hangs offset.y below the
			// point with the arrow on top.
			if (deltaYTop > deltaYBot) {
				mPosAnchor = new Vector2(horzOffset, -sizeInWorldUnits.y - mOffset.y);
				indicator = INDICATOR.BOT;
			}
			else {
				mPosAnchor = new Vector2(horzOffset, mOffset.y);
				indicator = INDICATOR.TOP;
			}
		}

		// Clamping runs before the arrow is placed so the arrow follows the clamped panel.
		ClampToScreen();

		ArrowPosSet(indicator);
	}

	/// <summary>
	/// Shows only the indicator for the chosen side and lines it up with the target point along
	/// that edge.
	/// </summary>
	void ArrowPosSet (INDICATOR indicator) {
		if (mIndicators.Length == 0)
			return;

		// clear all
		for (int i=0; i<mIndicators.Length; ++i) {
			mIndicators[i].gameObject.SetActive(false);
		}

		var curSprite = mIndicators[(int)indicator];
		curSprite.gameObject.SetActive(true);

		var trans = curSprite.transform;
		var pos = curSprite.transform.position;
		switch (indicator) {
		case INDICATOR.TOP:
		case INDICATOR.BOT:
			if (indicator == INDICATOR.BOT) {
				// The bottom arrow moves to the panel's bottom edge, raised by 0.008; the top
				// arrow keeps its own y.
				pos.y = mTrans.position.y - mSizeInWorld.y + 0.008f;
			}
			pos.x = mContainer.transform.position.x;
			break;
		case INDICATOR.LEFT:
		case INDICATOR.RIGHT:
			pos.y = mContainer.transform.position.y;
			break;
		}
		trans.position = pos;
	}

	bool WithinVerticalThreshold () {
		// True when the point lies within 10% of the screen height of y = 0, e.g. |y| < 1 on a
		// screen 10 units tall.
		return Mathf.Abs(mContainer.position.y) < 0.1f * tk2dCamera.Instance.ScreenExtents.height;
	}

	void ClampToScreen () {
		var screenRect = tk2dCamera.Instance.ScreenExtents;

		var pos = mTrans.position;
		// Limits are chosen so the whole panel stays on screen: its left edge from xMin to xMax
		// minus width, and its top edge from yMin plus height to yMax.
		pos.x = Mathf.Clamp(pos.x, screenRect.xMin, screenRect.xMax-mSizeInWorld.x);
		pos.y = Mathf.Clamp(pos.y, screenRect.yMin+mSizeInWorld.y, screenRect.yMax);
		mTrans.position = pos;
	}

	void OnDrawGizmos () {
		var screenRect = tk2dCamera.Instance.ScreenExtents;
		Gizmos.DrawSphere(new Vector3(screenRect.xMin, 0, 0), 0.1f);
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(new Vector3(screenRect.xMax, 0, 0), 0.1f);
	}
}
