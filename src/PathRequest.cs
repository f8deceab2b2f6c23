using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// Asks the A* graphs for paths and hands their points to a callback once found (a later frame).
/// The smoothing level is the number of passes that pull the path straight: each keeps, from a
/// point, only the farthest later point it sees over walkable nodes.
/// </summary>
public class PathRequest : MonoBehaviour
{
	/// <summary>
	/// World units between the samples of a line check while smoothing.
	/// </summary>
	private const float LINE_CHK_SPACING = 5f;

	/// <summary>
	/// The path from start to the walkable point nearest end on the start's graph.
	/// </summary>
	public void PathABGet(Vector3 start, Vector3 end, int smoothLevel, Action<Vector3[]> onDone)
	{
		ABPath path = ABPath.Construct(start, end, (p) => OnPathDone(p, smoothLevel, onDone));
		AstarPath.StartPath(path);
	}

	/// <summary>
	/// Joins a unit to a drawn path: a unit within maxDist of its first point goes straight there,
	/// a farther one along a graph path first.
	/// </summary>
	public void PathJoin(Vector3[] pts, Vector3 startPos, float maxDist, Action<Vector3[]> onDone)
	{
		if(Util.WithinRadius(startPos, pts[0], maxDist))
		{
			Vector3[] joined = new Vector3[pts.Length + 1];
			joined[0] = startPos;
			pts.CopyTo(joined, 1);
			onDone(joined);
			return;
		}

		PathABGet(startPos, pts[0], 1, (joinPts) => onDone(Concat(joinPts, pts)));
	}

	/// <summary>
	/// Continues the points with a graph path from start to end; graphMaskEval true ends it on the
	/// walkable point nearest end, false on end itself.
	/// </summary>
	public void PathJoin(Vector3[] pts, Vector3 start, Vector3 end, bool graphMaskEval, short smoothLevel, Action<Vector3[]> onDone)
	{
		PathABGet(start, end, smoothLevel, (graphPts) => {
			if(!graphMaskEval)
			{
				graphPts[graphPts.Length - 1] = end;
			}
			onDone(Concat(pts, graphPts));
		});
	}

	/// <summary>
	/// False with the clamped point when pt lies outside the scanned grids.
	/// </summary>
	public static bool IsPathWithinGridBounds(Vector3 pt, out Vector3 point)
	{
		point = pt;
		Bounds bounds;
		if(AstarPath.active == null || !AstarPath.active.GridBoundsGet(out bounds))
		{
			return true;
		}

		point.x = Mathf.Clamp(pt.x, bounds.min.x, bounds.max.x);
		point.z = Mathf.Clamp(pt.z, bounds.min.z, bounds.max.z);
		return point.x == pt.x && point.z == pt.z;
	}

	/// <summary>
	/// Samples the line from a to b at steps points; true with the first sample on an unwalkable
	/// node of the graphs in astarMask.
	/// </summary>
	public static bool IsPathABUnWalkable(Vector3 a, Vector3 b, int steps, out Vector3 hitPoint, int astarMask)
	{
		NNConstraint nnc = NNConstraint.None;
		nnc.graphMask = astarMask;

		steps = Mathf.Max(1, steps);
		for(int i = 0; i <= steps; i++)
		{
			hitPoint = Vector3.Lerp(a, b, i / (float)steps);
			NNInfo info = AstarPath.active.GetNearest(hitPoint, nnc);
			if(info.node == null || !info.node.Walkable)
			{
				return true;
			}
		}

		hitPoint = b;
		return false;
	}

	private void OnPathDone(Path p, int smoothLevel, Action<Vector3[]> onDone)
	{
		List<Vector3> pts = p.vectorPath;
		if(pts.Count == 0)
		{
			onDone(new Vector3[0]);
			return;
		}

		int mask = 1 << (int)AstarPath.active.GetNearest(pts[0], NNConstraint.Default).node.GraphIndex;
		for(int pass = 0; pass < smoothLevel; pass++)
		{
			List<Vector3> pulled = new List<Vector3> { pts[0] };
			int anchor = 0;
			while(anchor < pts.Count - 1)
			{
				int next = pts.Count - 1;
				Vector3 hit;
				while(next > anchor + 1 && IsPathABUnWalkable(pts[anchor], pts[next], Mathf.CeilToInt(Vector3.Distance(pts[anchor], pts[next]) / LINE_CHK_SPACING), out hit, mask))
				{
					next--;
				}
				pulled.Add(pts[next]);
				anchor = next;
			}
			pts = pulled;
		}

		Vector3[] res = pts.ToArray();
		PathPool<ABPath>.Pool((ABPath)p);
		onDone(res);
	}

	private static Vector3[] Concat(Vector3[] a, Vector3[] b)
	{
		Vector3[] res = new Vector3[a.Length + b.Length];
		a.CopyTo(res, 0);
		b.CopyTo(res, a.Length);
		return res;
	}
}
