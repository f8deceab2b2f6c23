using UnityEngine;

/// <summary>
/// Lays items out in a row under this transform, each after the one before with mSpacing between.
/// </summary>
public class LayoutSizerDynamic : MonoBehaviour
{
	[SerializeField]
	private float mSpacing;

	/// <summary>
	/// Returns the row's width, e.g. two items 1 wide with spacing 0.5 give 2.5.
	/// </summary>
	public float AssignPos<T>(T[] items) where T : Component, IHasSize
	{
		float x = 0f;
		for(int i = 0; i < items.Length; i++)
		{
			Transform t = items[i].transform;
			t.parent = transform;
			t.localPosition = new Vector3(x, 0f, t.localPosition.z);
			x += items[i].size.x + mSpacing;
		}
		return items.Length > 0 ? x - mSpacing : 0f;
	}
}
