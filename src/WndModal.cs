/*
 * Keeps a stack of modal windows shared by all instances and a full-screen overlay with a trigger
 * collider behind the top one. Awake gives each window copies of its listed materials and creates
 * the overlay once. Show pushes a window and moves the overlay just behind it. Hide pops it and
 * moves the overlay behind the window now on top. With one modal open, TintSet dims the whole
 * scene; with more, it tints only the copied materials of the window beneath the top.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WndModal : MonoBehaviour {
	[SerializeField] [Tooltip("Materials used by this window")]
	Material[] mMats;

	Transform mTransform;
	Material[] mMatItms;

	static Transform mOverlayPlane;
	static Color mAmbientColor;
	/// <summary>
	/// The window directly beneath the top of the stack, or null.
	/// </summary>
	static WndModal mCurModal;
	static Stack<WndModal> mModalList = new Stack<WndModal>();

	Vector3 mOriPosLocal = Vector3.zero;
	const float OVERLAY_OFFSET_Z = 0.01f;

	public static bool isModalUp {
		get {
			if (mOverlayPlane != null) {
				return mOverlayPlane.gameObject.activeSelf;
			}
			return false;
		}
	}

	void Awake () {
		if (mMats != null) {
			mMatItms = new Material[mMats.Length];
			for (int i=0; i<mMats.Length; ++i) {
				// Copies are per window, so tinting one window's materials leaves other windows
				// alone.
				mMatItms[i] = (Material)Instantiate(mMats[i]);
				mMatItms[i].SetColor("_GlobalTint", Color.white);
			}
		}

		var rends = GetComponentsInChildren<Renderer>(true);
		MaterialCloneAssign(rends);

		mTransform = transform;
		mOriPosLocal = mTransform.localPosition;

		if (mOverlayPlane == null) {
			CreateOverlayPlane();
			// The stack is cleared when a new overlay is built, so entries left in the stack
			// cannot point at a missing overlay.
			ModalListClear();
		}

		// Stores the scene's ambient light while no modal is open; TintSet scales this stored
		// color.
		if (mModalList.Count == 0) {
			mAmbientColor = RenderSettings.ambientLight;
		}
	}

	/// <summary>
	/// Replaces each renderer's shared material that matches an original in mMats with that
	/// window's copy. Inactive objects are switched on for the swap and then off again.
	/// </summary>
	public void MaterialCloneAssign (Renderer[] rends) {
		for (int i=0; i<rends.Length; ++i) {
			bool wasActive = rends[i].gameObject.activeSelf;
			if (!wasActive) {
				rends[i].gameObject.SetActive(true);
			}
			for (int n=0; n<mMats.Length; ++n) {
				if (mMats[n] == rends[i].sharedMaterial) {
					rends[i].sharedMaterial = mMatItms[n];
				}
			}
			if (!wasActive) {
				rends[i].gameObject.SetActive(false);
			}
		}
	}

	// for dynamic bone, force render to recompute bone values
	public void ForceBuild () {
		print("FORCE BUILDD");
		var trans = GetComponentsInChildren<Transform>(true);
		bool isActive = gameObject.activeSelf;
		gameObject.SetActive(true);
		foreach (var item in trans) {
			var itm = item.gameObject;
			bool prevActive = itm.activeSelf;
			itm.SetActive(true);
			itm.SetActive(prevActive);
		}
		gameObject.SetActive(isActive);
	}

	public static void ModalListClear () {
		mModalList.Clear();
		mCurModal = null;
	}

	public void Show () {
		WndModal prevModal = null;
		// The first modal turns on the overlay and moves it under this window's parent.
		if (mModalList.Count == 0) {
			mOverlayPlane.gameObject.SetActive(true);
			mOverlayPlane.parent = mTransform.parent;
		}
		gameObject.SetActive(true);

		// toggle it
		if (mModalList.Count > 0) {
			prevModal = mModalList.Peek();
		}
		// Showing the window already on top does not push it again.
		if (prevModal != this) {
			mModalList.Push(this);
			mCurModal = prevModal;
		}

		Vector3 localPos = mTransform.localPosition;
		// The overlay sits 0.01 further along z than the window.
		mOverlayPlane.localPosition = new Vector3(0f, 0f, localPos.z+OVERLAY_OFFSET_Z);
	}

	public void Hide () {
		if (mModalList.Count() == 0)
			return;

		WndModal parentModal = null;
		var curModal = mModalList.Peek();
		// Only the window on top is popped; hiding any other window leaves the stack as it is.
		if (curModal == this) {
			mModalList.Pop();

			if (mModalList.Count > 0) {
				parentModal = mModalList.Peek();
				// The window now under the top is the one TintSet dims.
				mCurModal = mModalList.Skip(1).FirstOrDefault();
				mOverlayPlane.localPosition = new Vector3(0, 0, parentModal.mOriPosLocal.z+OVERLAY_OFFSET_Z);
			}
		}

		if (mModalList.Count == 0) {
			mOverlayPlane.gameObject.SetActive(false);
			ModalListClear();
		}
	}

	public void TintSet (float tint) {
		// With at most one modal, this changes the scene-wide ambient light and the global
		// _GlobalTint color.
		if (mModalList.Count <= 1) {
			RenderSettings.ambientLight = mAmbientColor * tint;
			Shader.SetGlobalColor("_GlobalTint", new Color(tint, tint, tint, 1f));
		}
		else {
			if (mCurModal != null) {
				mCurModal.MatGlobalTintSet(tint);
			}
		}
	}

	void MatGlobalTintSet (float tint) {
		for (int i=0; i<mMatItms.Length; ++i) {
			mMatItms[i].SetColor("_GlobalTint", new Color(tint, tint, tint, 1f));
		}
	}

	void CreateOverlayPlane () {
		var uiCam = tk2dCamera.Instance;
		Rect screenRect = uiCam.ScreenExtents;

        Mesh mesh = new Mesh();
		// One quad covering the camera's screen extents, built from two triangles.
		Vector3[] vertices = new Vector3[] {
			new Vector3(screenRect.xMin, screenRect.yMax, 0),
			new Vector3(screenRect.xMax, screenRect.yMax, 0),
			new Vector3(screenRect.xMin, screenRect.yMin, 0),
			new Vector3(screenRect.xMax, screenRect.yMin, 0)
		};

		Vector2 temp = Vector2.zero;
		Vector2[] uvs = {temp, temp, temp, temp};

		int[] triangles = {
			0, 1, 2,
			1, 3, 2,
		};

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;

		var overlay = new GameObject("Overlay");
		overlay.layer = gameObject.layer;
		mOverlayPlane = overlay.transform;
		mOverlayPlane.parent = mTransform.parent;
		mOverlayPlane.localPosition = new Vector3(0, 0, mOriPosLocal.z+OVERLAY_OFFSET_Z);

		var meshFilt = overlay.AddComponent<MeshFilter>();
		meshFilt.mesh = mesh;

		// The trigger box collider spans the quad, so it can catch presses that would go to what
		// lies behind the modal.
		Collider col = overlay.AddComponent<BoxCollider>();
		col.isTrigger = true;

		overlay.SetActive(false);
	}
}
