// Stand-in for Unity's Object: the base of every engine object, with Unity's "destroyed == null" rule,
// Instantiate, Destroy and the object searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;

		internal readonly int mInstanceId = ++sNextId;
		internal bool mDestroyed;
		string mName = string.Empty;

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.mGameObject != null ? c.mGameObject.name : mName; }
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.mGameObject != null) c.mGameObject.name = value;
				else mName = value ?? string.Empty;
			}
		}

		public HideFlags hideFlags { get; set; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// A non-Object argument becomes null here, so a destroyed object equals it; Unity returns
		/// false for any non-null argument that is not an Object.
		/// </summary>
		public override bool Equals(object other) { Object o = other as Object; return Compare(this, o); }

		public override int GetHashCode() { return mInstanceId; }

		static bool Alive(Object o) { return (object)o != null && !o.mDestroyed; }

		static bool Compare(Object a, Object b)
		{
			bool aAlive = Alive(a), bAlive = Alive(b);
			if (!aAlive && !bAlive) return true;
			if (!aAlive || !bAlive) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		/// <summary>Copy of an asset (Material, Mesh, ...); components and GameObjects clone their hierarchy.</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			typeof(Object).GetField("mInstanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(copy, ++sNextId);
			copy.mDestroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Serialization.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Serialization.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Serialization.Instantiate(original, null, null);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored and any live object is destroyed; Unity refuses to
		/// destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!Alive(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) go = c.gameObject;
			if (go != null) go.transform.root.gameObject.mKeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type, false)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>The array is of the type asked for, as in Unity, so callers may cast it.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> all = Engine.FindAll(type, false);
			Object[] res = (Object[])Array.CreateInstance(type, all.Count);
			all.CopyTo(res);
			return res;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> all = Engine.FindAll(typeof(T), false);
			T[] res = new T[all.Count];
			for (int i = 0; i < res.Length; i++) res[i] = (T)all[i];
			return res;
		}
	}

	/// <summary>
	/// Unity gives DontSave 52 and HideAndDontSave 61, with more flags between.
	/// </summary>
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
}
