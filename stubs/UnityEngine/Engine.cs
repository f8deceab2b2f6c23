// The engine loop of the Unity stand-in: it keeps the objects of the world, calls the scripts'
// callbacks in Unity's order, runs coroutines and Invoke, destroys at the end of the frame and loads
// scenes. The Player and the tests drive it with Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class InvokeEntry
		{
			internal string mMethod;
			internal float mTime;
			internal float mRepeat;
		}

		sealed class PendingDestroy
		{
			internal Object mObj;
			internal float mTime;
		}

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<PendingDestroy> sDestroy = new List<PendingDestroy>();
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static string sLevelToLoad;
		static bool sInEndOfFrame;
		static float sFixedTime;
		internal static int sBuildingAsset;

		/// <summary>Raised after each frame, for the host (physics contacts, input reset).</summary>
		internal static event Action sOnFrameEnd;
		/// <summary>Raised before the scripts' updates of each frame.</summary>
		internal static event Action sOnFrameBegin;
		/// <summary>Raised on Reset, so the other parts of the stand-in clear their state.</summary>
		internal static event Action sOnReset;

		public static bool quitRequested { get; internal set; }

		/// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			if (sOnFrameBegin != null) sOnFrameBegin();

			// Unlike Unity, Start and every update below run in the order the scripts were added:
			// the Script Execution Order setting is applied only when scripts wake, in
			// HierarchyActiveChanged.
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mLive && !mb.mStarted && !mb.mDestroyed)
				{
					mb.mStarted = true;
					Call(mb, "Start");
				}
			}
			float fixedStep = Time.fixedDeltaTime;
			for (sFixedTime += Time.deltaTime; sFixedTime >= fixedStep; sFixedTime -= fixedStep)
			{
				Time.InFixedStep(true);
				ForEachLive("FixedUpdate");
				Physics.Simulate();
				Time.InFixedStep(false);
			}
			ForEachLive("Update");
			RunInvokes();
			RunCoroutines(false);
			ForEachLive("LateUpdate");
			RunCoroutines(true);
			if (sOnFrameEnd != null) sOnFrameEnd();
			RunDestroys();
			if (sLevelToLoad != null)
			{
				string level = sLevelToLoad;
				sLevelToLoad = null;
				LoadLevelNow(level);
			}
			Time.EndFrame();
		}

		/// <summary>Destroys everything, kept objects too, and clears time, prefs and resources.</summary>
		public static void Reset()
		{
			// again while teardown callbacks (OnDisable, OnDestroy) made new objects, such as singletons
			while (sObjects.Exists(go => go.mTransform.mParent == null && !go.mDestroyed))
			{
				foreach (GameObject go in sObjects.ToArray())
				{
					if (go.mTransform.mParent == null && !go.mDestroyed) DestroyNow(go);
				}
			}
			sObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sDestroy.Clear();
			sLevelToLoad = null;
			quitRequested = false;
			Application.loadedLevelName = string.Empty;
			Time.Reset();
			sFixedTime = 0f;
			PlayerPrefs.DeleteAll();
			if (sOnReset != null) sOnReset();
		}

		/// <summary>Ends the game as Unity's player does: OnApplicationQuit on every script.</summary>
		public static void Quit()
		{
			// Unity's player also disables and destroys every object after OnApplicationQuit; this
			// only calls it and sets quitRequested.
			foreach (MonoBehaviour mb in sBehaviours.ToArray()) if (!mb.mDestroyed) Call(mb, "OnApplicationQuit");
			quitRequested = true;
		}

		/// <summary>Loads a scene at once, as the first scene of a player.</summary>
		public static void LoadScene(string name) { LoadLevelNow(name); }

		/// <summary>The root GameObjects of the world, in creation order.</summary>
		public static List<GameObject> Roots()
		{
			List<GameObject> res = new List<GameObject>();
			foreach (GameObject go in sObjects) if (!go.mDestroyed && go.mTransform.mParent == null) res.Add(go);
			return res;
		}

		/// <summary>The GameObject at a path of names joined by '/', from a root; "Name#n" is the n-th
		/// (from 1) of same-named siblings.</summary>
		public static GameObject FindPath(string path)
		{
			List<Transform> level = Roots().ConvertAll(go => go.mTransform);
			Transform cur = null;
			foreach (string part in path.Trim('/').Split('/'))
			{
				int hash = part.LastIndexOf('#'), n;
				string name = part;
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out n)) name = part.Substring(0, hash);
				else n = 1;
				cur = level.Find(t => t.name == name && --n == 0);
				if (cur == null) return null;
				level = cur.mChildren;
			}
			return cur.gameObject;
		}

		/// <summary>The path of the GameObject as FindPath reads it.</summary>
		public static string PathOf(GameObject go)
		{
			Transform t = go.mTransform;
			List<Transform> siblings = t.mParent == null ? Roots().ConvertAll(r => r.mTransform) : t.mParent.mChildren;
			int n = 0;
			foreach (Transform s in siblings) { if (s.name == t.name) n++; if (s == t) break; }
			string name = n > 1 ? t.name + "#" + n : t.name;
			return t.mParent == null ? name : PathOf(t.mParent.gameObject) + "/" + name;
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in sObjects.ToArray()) if (!go.mDestroyed) yield return go;
		}

		internal static void Register(GameObject go) { sObjects.Add(go); }

		internal static void RequestLevel(string name) { sLevelToLoad = name; }

		internal static Type FindType(string name)
		{
			Type t;
			if (sTypes.TryGetValue(name, out t)) return t;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type cand in types)
				{
					if (cand == null || cand.IsAbstract || !typeof(Component).IsAssignableFrom(cand)) continue;
					if (string.Equals(cand.Name, name, StringComparison.OrdinalIgnoreCase) && (t == null || cand.Name == name)) t = cand;
				}
			}
			sTypes[name] = t;
			return t;
		}

		static void LoadLevelNow(string name)
		{
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.mTransform.mParent == null && !go.mKeepOnLoad && !go.mDestroyed) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Type rootType = FindType(name);
			if (rootType == null || !typeof(MonoBehaviour).IsAssignableFrom(rootType))
			{
				Debug.LogError("Scene '" + name + "': its root class is not built.");
			}
			else
			{
				GameObject root = new GameObject(name);
				root.mActiveSelf = false;
				AddComponent(root, rootType, false);
				string desc = System.IO.Path.Combine(Resources.root, "Scenes", name + ".scene.json");
				if (System.IO.File.Exists(desc))
				{
					Serialization.ApplyComponents(root, Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(desc)), 0);
					Serialization.RefsResolve(root);
				}
				else foreach (Component comp in root.mComponents.ToArray()) Serialization.FillPlaceholders(comp, 0);
				root.SetActive(true);
			}
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				// Unity passes the loaded scene's build index; this always passes 0.
				if (mb.mLive && mb.gameObject.mKeepOnLoad) CallWithArg(mb, "OnLevelWasLoaded", 0);
			}
		}

		internal static Component AddComponent(GameObject go, Type type, bool activate)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0, activate);
			}
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			c.mGameObject = go;
			go.mComponents.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.mIsAsset)
			{
				sBehaviours.Add(mb);
				if (activate) Activate(mb);
			}
			return c;
		}

		/// <summary>Awake (once) and OnEnable for a script whose object is active.</summary>
		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.mDestroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				Call(mb, "Awake");
				if (mb.mDestroyed || !mb.gameObject.activeInHierarchy) return;
			}
			if (mb.enabled && !mb.mLive)
			{
				mb.mLive = true;
				Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.mLive)
			{
				mb.mLive = false;
				Call(mb, "OnDisable");
			}
			if (stopCoroutines)
			{
				foreach (Coroutine c in mb.mCoroutines.ToArray()) StopCoroutine(c);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go)
		{
			if (go.mIsAsset) return;
			List<MonoBehaviour> waking = new List<MonoBehaviour>();
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				bool active = t.mGameObject.activeInHierarchy;
				foreach (Component c in t.mGameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.mDestroyed) continue;
					if (active) waking.Add(mb);
					else Deactivate(mb, true);
				}
			}
			// by the project's Script Execution Order, then in hierarchy order
			foreach (MonoBehaviour mb in System.Linq.Enumerable.OrderBy(waking, ExecutionOrder)) Activate(mb);
		}

		static Dictionary<string, int> sExecutionOrder;

		/// <summary>A script's place in Unity's Script Execution Order setting, read from
		/// Resources/ProjectSettings/ScriptExecutionOrder.json (class name: order); 0 when not listed.</summary>
		static int ExecutionOrder(MonoBehaviour mb)
		{
			if (sExecutionOrder == null)
			{
				string path = System.IO.Path.Combine(Resources.root, "ProjectSettings", "ScriptExecutionOrder.json");
				sExecutionOrder = System.IO.File.Exists(path)
					? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(path))
					: new Dictionary<string, int>();
			}
			int order;
			return sExecutionOrder.TryGetValue(mb.GetType().Name, out order) ? order : 0;
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.mDestroyed || (object)mb.mGameObject == null || mb.mGameObject.mIsAsset) return;
			if (mb.enabled)
			{
				if (mb.mAwoken) Activate(mb);
			}
			else Deactivate(mb, false);
		}

		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			List<Object> res = new List<Object>();
			foreach (GameObject go in sObjects)
			{
				if (go.mDestroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) res.Add(go);
				foreach (Component c in go.mComponents)
				{
					if (c.mDestroyed || !type.IsInstanceOfType(c)) continue;
					Behaviour b = c as Behaviour;
					if (!includeInactive && b != null && !b.enabled) continue;
					res.Add(c);
				}
			}
			return res;
		}

		// ---- callbacks ----

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			string key = type.AssemblyQualifiedName + ":" + name + (withArg ? "/1" : "/0");
			MethodInfo m;
			if (sMethods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (cand.Name != name || cand.IsGenericMethodDefinition || cand.IsAbstract) continue;
					int n = cand.GetParameters().Length;
					if (n == (withArg ? 1 : 0)) { m = cand; break; }
				}
				if (m != null) break;
			}
			sMethods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, false);
			if (m == null) return;
			object res = Invoke(mb, m, null);
			IEnumerator routine = res as IEnumerator;
			if (routine != null && name == "Start") StartCoroutine(mb, routine, null);
		}

		internal static void CallWithArg(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, true);
			if (m != null) Invoke(mb, m, new object[] { arg });
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return null;
		}

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			bool found = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.mDestroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, true);
				if (m != null) { Invoke(mb, m, new object[] { value }); found = true; continue; }
				m = FindMethod(mb.GetType(), name, false);
				if (m != null) { Invoke(mb, m, null); found = true; }
			}
			return found;
		}

		static void ForEachLive(string name)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mLive && mb.mStarted && !mb.mDestroyed) Call(mb, name);
			}
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mRoutine = routine;
			c.mMethodName = methodName;
			owner.mCoroutines.Add(c);
			sCoroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.mDone = true;
			c.mOwner.mCoroutines.Remove(c);
			sCoroutines.Remove(c);
		}

		static void Resume(Coroutine c)
		{
			bool more;
			try
			{
				more = c.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.mDone) return;
			if (!more)
			{
				StopCoroutine(c);
				if (c.mParent != null && !c.mParent.mDone) Resume(c.mParent);
				return;
			}
			object wait = c.mRoutine.Current;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null)
			{
				wait = StartCoroutine(c.mOwner, nested, null);
			}
			Coroutine child = wait as Coroutine;
			if (child != null)
			{
				if (child.mDone) wait = null;
				else child.mParent = c;
			}
			c.mWait = wait;
			c.mWaitFrame = Time.frameCount + (wait is WaitForEndOfFrame && !sInEndOfFrame ? 0 : 1);
			WaitForSeconds secs = wait as WaitForSeconds;
			if (secs != null) c.mWaitUntil = Time.time + secs.mSeconds;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			sInEndOfFrame = endOfFrame;
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || Time.frameCount < c.mWaitFrame || c.mWait is Coroutine) continue;
				if (endOfFrame != (c.mWait is WaitForEndOfFrame)) continue;
				if (c.mWait is WaitForSeconds && Time.time < c.mWaitUntil) continue;
				Resume(c);
			}
			sInEndOfFrame = false;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.mMethod = method;
			e.mTime = Time.time + delay;
			e.mRepeat = repeat;
			mb.mInvokes.Add(e);
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mInvokes.Count == 0 || mb.mDestroyed || !mb.gameObject.activeInHierarchy) continue;
				foreach (InvokeEntry e in mb.mInvokes.ToArray())
				{
					if (Time.time < e.mTime) continue;
					if (e.mRepeat > 0f) e.mTime += e.mRepeat;
					else mb.mInvokes.Remove(e);
					Call(mb, e.mMethod);
				}
			}
		}

		// ---- destruction ----

		internal static void DestroyLater(Object obj, float t)
		{
			PendingDestroy p = new PendingDestroy();
			p.mObj = obj;
			p.mTime = Time.time + t;
			sDestroy.Add(p);
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in sDestroy.ToArray())
			{
				if (Time.time < p.mTime) continue;
				sDestroy.Remove(p);
				if (!p.mObj.mDestroyed) DestroyNow(p.mObj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				if (go.mTransform.mParent != null) go.mTransform.mParent.mChildren.Remove(go.mTransform);
				go.mTransform.mParent = null;
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(c);
				c.mGameObject.mComponents.Remove(c);
				return;
			}
			obj.mDestroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			foreach (Transform child in go.mTransform.mChildren.ToArray()) DestroyGameObject(child.mGameObject);
			foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
			go.mDestroyed = true;
			sObjects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.mAwoken) Call(mb, "OnDestroy");
				mb.mInvokes.Clear();
				sBehaviours.Remove(mb);
			}
			c.mDestroyed = true;
		}
	}
}
