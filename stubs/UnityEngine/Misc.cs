// Stand-in for Unity's navigation: NavMeshAgent holds its destination without moving anything, and
// NavMesh paths are straight lines.
using System;

namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		public float stoppingDistance;
		public float speed = 3.5f;
		public int walkableMask = -1;
		[NonSerialized] Vector3 mDestination;
		[NonSerialized] bool mHasPath;
		[NonSerialized] internal bool mStopped;

		/// <summary>Without a path, the agent's own position.</summary>
		public Vector3 destination
		{
			get { return mHasPath ? mDestination : transform.position; }
			set { SetDestination(value); }
		}

		public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }

		/// <summary>A path is found at once, so none is ever pending.</summary>
		public bool pathPending { get { return false; } }

		public bool SetDestination(Vector3 target)
		{
			mDestination = target;
			mHasPath = true;
			return true;
		}

		public void Resume() { mStopped = false; }
		public void Stop() { mStopped = true; }
		public void ResetPath() { mHasPath = false; }
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public static class NavMesh
	{
		/// <summary>A straight line from source to target, always complete.</summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
