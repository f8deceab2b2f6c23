using UnityEngine;

/// <summary>
/// Keeps this UI object over a world transform: each frame the point mOffset above the transform is
/// taken through the screen onto the UI camera. It stays put while it follows nothing.
/// </summary>
public class Tk2dUIFollowTransformSet : MonoBehaviour
{
	public Vector3 mOffset;

	Transform mTransformToFollow;

	public Transform transformToFollow
	{
		get { return mTransformToFollow; }
		set { mTransformToFollow = value; }
	}

	/// <summary>
	/// The height of t's collider top above t; 0 for no t or no collider.
	/// </summary>
	public float BoundYGet(Transform t)
	{
		Collider col = t != null ? t.GetComponentInChildren<Collider>() : null;
		return col != null ? col.bounds.max.y - t.position.y : 0f;
	}

	void LateUpdate()
	{
		if (mTransformToFollow == null) return;
		Vector3 scrnPos = Camera.main.WorldToScreenPoint(mTransformToFollow.position + mOffset);
		Vector3 pos = tk2dCamera.Instance.camera.ScreenToWorldPoint(scrnPos);
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
