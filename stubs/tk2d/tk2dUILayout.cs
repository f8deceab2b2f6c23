// Stand-in for 2D Toolkit tk2dUILayout: a box laid out in its object's local space, kept as two
// corners.
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
	public Vector3 bMin = new Vector3(0f, -1f, 0f);
	public Vector3 bMax = new Vector3(1f, 0f, 0f);

	public Vector3 GetMinBounds()
	{
		return Vector3.Min(bMin, bMax);
	}

	public Vector3 GetMaxBounds()
	{
		return Vector3.Max(bMin, bMax);
	}
}
