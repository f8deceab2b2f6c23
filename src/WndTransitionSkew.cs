/*
 * Shears the child mesh vertices sideways in proportion to their height and squashes the window
 * vertically during a transition. It keeps each mesh's starting vertices, so every shear is
 * applied to those vertices, not added to the last one.
 */
using UnityEngine;

public class WndTransitionSkew : WndTransitionEffect {
	MeshFilter[] mFilters;
	Vector3[][] mOriVerts;

	public override void OnInit () {
		mFilters = GetComponentsInChildren<MeshFilter>();
		mOriVerts = new Vector3[mFilters.Length][];
		for (int i=0; i<mFilters.Length; ++i) {
			mOriVerts[i] = mFilters[i].sharedMesh.vertices;
		}
	}

	public override void OnTransitionBegin (bool transIn) {
		SetShear(0);
	}

	public override void OnTransitionUpdate (bool transIn, float curRatio) {
		// Eases out: ratio 0 maps to 0.008 and ratio 1 maps to about 1.001.
		curRatio = -Mathf.Exp(-curRatio*5.0f) + 1.008f;
		float scaleY = (!transIn) ? (1f - curRatio) : curRatio;
		float p = 2f;
		if (!transIn) {
			curRatio *= p;
		}
		else {
			// In: shear goes from about -1.98 to about 0 while scaleY grows to 1. Out: shear goes
			// from 0 to about 2 while scaleY shrinks to about 0.
			curRatio = -p + curRatio * p;
		}
		SetShear(curRatio);
		mTransform.localScale = new Vector3(1f, scaleY, 1f);
	}

	public override void OnTransitionEnd(bool transIn) {
	}

	void SetShear (float curRatio) {
		Vector3 right = new Vector3(1f, 0, 0)*curRatio;
		for (int i=0; i<mFilters.Length; ++i) {
			var verts = mFilters[i].sharedMesh.vertices;
			for (int j=0; j<verts.Length; ++j) {
				verts[j] = mOriVerts[i][j] + right*verts[j].y;
			}
			mFilters[i].sharedMesh.vertices = verts;
		}
	}
}
