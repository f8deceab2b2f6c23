// Stand-in for the A* Pathfinding Project's nodes, nearest-node constraints, graph updates and
// paths (namespace Pathfinding); AstarPath.cs does the work.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class GraphNode
	{
		public bool Walkable { get; set; }
		/// <summary>The node's tag (0 unless set); a path crosses it only if its bit is in enabledTags.</summary>
		public uint Tag { get; set; }
		/// <summary>The index of the node's graph in AstarPath.graphs.</summary>
		public uint GraphIndex { get { return (uint)mGraph; } }

		internal Vector3 position;
		internal int mGraph, mIndex;
	}

	public class NNConstraint
	{
		/// <summary>Bit i set: graph i is searched.</summary>
		public int graphMask = -1;
		public bool constrainWalkability = true;

		/// <summary>Walkable nodes only.</summary>
		public static NNConstraint Default { get { return new NNConstraint(); } }

		/// <summary>Any node, walkable or not.</summary>
		public static NNConstraint None
		{
			get
			{
				NNConstraint c = new NNConstraint();
				c.constrainWalkability = false;
				return c;
			}
		}
	}

	public struct NNInfo
	{
		public GraphNode node;
		/// <summary>The queried point clamped onto the node's cell, at the node's height.</summary>
		public Vector3 clampedPosition;
	}

	/// <summary>An area whose nodes are evaluated again, in the graphs of nnConstraint's mask.</summary>
	public class GraphUpdateObject
	{
		public Bounds bounds;
		/// <summary>Kept for the callers; the search needs no flood fill, as it finds the reached node
		/// nearest the end itself.</summary>
		public bool requiresFloodFill = true;
		public NNConstraint nnConstraint = NNConstraint.None;

		public GraphUpdateObject(Bounds b)
		{
			bounds = b;
		}
	}

	public delegate void OnPathDelegate(Path p);

	public abstract class Path
	{
		public List<Vector3> vectorPath;
		public bool error;
		public int enabledTags = -1;
		public NNConstraint nnConstraint = NNConstraint.Default;
		internal OnPathDelegate callback;
	}

	public class ABPath : Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			ABPath p = PathPool<ABPath>.GetPath();
			p.startPoint = start;
			p.endPoint = end;
			p.callback = callback;
			p.vectorPath = null;
			p.error = false;
			p.enabledTags = -1;
			p.nnConstraint = NNConstraint.Default;
			return p;
		}
	}

	/// <summary>Reused paths: Construct takes one from here, Pool gives it back.</summary>
	public static class PathPool<T> where T : Path, new()
	{
		static readonly Stack<T> sPool = new Stack<T>();
		static int sCreated;

		public static T GetPath()
		{
			if (sPool.Count > 0) return sPool.Pop();
			sCreated++;
			return new T();
		}

		public static void Pool(T path)
		{
			sPool.Push(path);
		}

		public static int GetSize() { return sPool.Count; }
		public static int GetTotalCreated() { return sCreated; }
	}
}
