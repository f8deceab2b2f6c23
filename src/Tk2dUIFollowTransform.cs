using UnityEngine;

/// <summary>
/// Keeps a UI element, such as a structure's health bar, on screen over a world object: the top of
/// the object's renderers as the main camera sees it, placed through the UI camera.
/// </summary>
public class Tk2dUIFollowTransform : MonoBehaviour
{
	private Transform mTarget;
	private Renderer[] mRenderers;

	public void FollowObjectSet(Transform target, Renderer[] renderers)
	{
		mTarget = target;
		mRenderers = renderers;
		PosSet();
	}

	void LateUpdate()
	{
		PosSet();
	}

	public void PosSet()
	{
		if(mTarget == null || Camera.main == null)
		{
			return;
		}

		Vector3 worldPos = mTarget.position;
		for(int i = 0; mRenderers != null && i < mRenderers.Length; i++)
		{
			if(mRenderers[i] != null)
			{
				worldPos.y = Mathf.Max(worldPos.y, mRenderers[i].bounds.max.y);
			}
		}

		Vector3 pos = tk2dUIManager.Instance.UICamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
