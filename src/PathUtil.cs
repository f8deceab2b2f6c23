using UnityEngine;

/// <summary>
/// Helpers for paths of points.
/// </summary>
public static class PathUtil
{
	/// <summary>
	/// The index of the segment (from point i to point i+1, and from the last point back to the
	/// first when looping) that lies nearest curPos.
	/// </summary>
	public static int GetClosestPath(Vector3[] pts, Vector3 curPos, bool loop)
	{
		int closest = 0;
		float closestDist = float.PositiveInfinity;
		int segments = loop ? pts.Length : pts.Length - 1;

		for(int i = 0; i < segments; i++)
		{
			Vector3 a = pts[i];
			Vector3 b = pts[(i + 1) % pts.Length];
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(curPos - a, ab) / ab.sqrMagnitude) : 0f;
			float dist = (a + ab * t - curPos).sqrMagnitude;
			if(dist < closestDist)
			{
				closestDist = dist;
				closest = i;
			}
		}
		return closest;
	}
}
