// Stand-in for Unity's GameObject: a named object in the scene holding a Transform and components,
// with active state, layer and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal readonly Transform mTransform;
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;
		/// <summary>A prefab loaded by Resources: not in the world, never woken.</summary>
		internal bool mIsAsset;
		string mTag = "Untagged";

		/// <summary>
		/// Any int is stored here, while Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			mIsAsset = isAsset || Engine.sBuildingAsset > 0;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!mIsAsset) Engine.Register(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return mTag; }
			// Any string is accepted as a tag in this stub, while Unity rejects a tag that is not
			// defined in its tag manager; only null is turned into "Untagged" here.
			set { mTag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) { return mTag == tag; }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (mIsAsset || mDestroyed) return false;
				for (Transform t = mTransform; t != null; t = t.mParent)
				{
					if (!t.mGameObject.mActiveSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			Engine.HierarchyActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			return Engine.AddComponent(this, type, true);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			List<Component> res = new List<Component>();
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) res.Add(c);
			return res.ToArray();
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> res = new List<T>();
			foreach (Component c in mComponents) if (c is T && !c.mDestroyed) res.Add((T)c);
			return res.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in Collect(type, false)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Collect(type, includeInactive).ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> all = Collect(typeof(T), includeInactive);
			T[] res = new T[all.Count];
			for (int i = 0; i < res.Length; i++) res[i] = (T)all[i];
			return res;
		}

		List<Component> Collect(Type type, bool includeInactive)
		{
			List<Component> res = new List<Component>();
			CollectInto(this, type, includeInactive, res);
			return res;
		}

		static void CollectInto(GameObject go, Type type, bool includeInactive, List<Component> res)
		{
			if (!includeInactive && !go.mActiveSelf) return;
			foreach (Component c in go.mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) res.Add(c);
			foreach (Transform child in go.mTransform.mChildren) CollectInto(child.mGameObject, type, includeInactive, res);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
