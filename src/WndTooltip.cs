/*
 * Dismisses a tooltip when a press lands outside it. A press that misses every tk2dUIItem under
 * the tooltip sets a flag, and the out-transition starts when the mouse button is released.
 * Dismiss starts the out-transition right away if the tooltip is active.
 */
using UnityEngine;

[RequireComponent(typeof(WndTransition))]
[RequireComponent(typeof(tk2dUIItem))]
public class WndTooltip : MonoBehaviour {
	tk2dUIItem[] mUiItms;
	bool mDismiss = false;
	WndTransition mTransition;

	void Awake () {
		mTransition = GetComponent<WndTransition>();
		mUiItms = GetComponentsInChildren<tk2dUIItem>();

		tk2dUIManager.Instance.OnAnyPress += OnAnyPress;
	}

	void OnAnyPress () {
		var itm = tk2dUIManager.Instance.PressedUIItem;
		// A press on nothing counts as outside.
		if (itm == null || !IsContain(itm)) {
			// start transition
			mDismiss = true;
		}
	}

	void LateUpdate () {
		// Every left-button release clears the flag, so a later press must set it again.
		if (Input.GetMouseButtonUp(0)) {
			if (mDismiss) {
				mTransition.StartTransition(false);
			}
			mDismiss = false;
		}
	}

	public void Dismiss () {
		if (!gameObject.activeInHierarchy)
			return;

		mTransition.StartTransition(false);
		mDismiss = false;
	}

	bool IsContain (tk2dUIItem curItm) {
		for (int i=0; i<mUiItms.Length; ++i) {
			if (mUiItms[i] == curItm) {
				return true;
			}
		}
		return false;
	}
}
