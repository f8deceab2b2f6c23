// Stand-in for Unity's MonoBehaviour: the base of the game's scripts, with coroutines and Invoke.
// The engine loop (Engine) calls its callbacks by name, in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;
		/// <summary>OnEnable was called and OnDisable not yet.</summary>
		internal bool mLive;
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
		internal readonly List<Engine.InvokeEntry> mInvokes = new List<Engine.InvokeEntry>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, value != null ? new object[] { value } : null);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in mCoroutines.ToArray()) if (c.mRoutine == routine) Engine.StopCoroutine(c);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in mCoroutines.ToArray()) if (c.mMethodName == methodName) Engine.StopCoroutine(c);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && mCoroutines.Contains(routine)) Engine.StopCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mCoroutines.ToArray()) Engine.StopCoroutine(c);
		}

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { mInvokes.Clear(); }

		public void CancelInvoke(string methodName) { mInvokes.RemoveAll(i => i.mMethod == methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal bool mDone;
		/// <summary>What the routine waits on: null (next frame), WaitForSeconds, WaitForEndOfFrame or a Coroutine.</summary>
		internal object mWait;
		internal int mWaitFrame;
		internal float mWaitUntil;
		internal Coroutine mParent;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
