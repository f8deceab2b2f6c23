using UnityEngine;

/// <summary>
/// A line of points laid out in the scene, e.g. the edge of the drop zone.
/// </summary>
public class PolyLine : MonoBehaviour
{
	[SerializeField]
	private Vector3[] mPositions = new Vector3[0];

	public Vector3[] positions { get { return mPositions; } }
}
