// Stand-in for Unity's physics: colliders with their bounds and ray tests, Rigidbody, the Physics
// queries (Raycast, SphereCast, OverlapSphere) and the trigger events. A body that is not kinematic
// moves by its velocity each physics step; there is no gravity or contact response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A plain Collider acts as a unit box, like a MeshCollider without a mesh.</summary>
	public class Collider : Component
	{
		bool mEnabled = true;
		public bool isTrigger;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		/// <summary>The world-space axis-aligned box around the collider.</summary>
		public virtual Bounds bounds
		{
			get
			{
				Vector3 center, size;
				LocalBox(out center, out size);
				return BoxBounds(transform.localToWorldMatrix, center, size);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		/// <summary>A ray starting inside the collider does not hit it, as in Unity.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Usable() || !Hit(ray, out distance, out normal) || distance > maxDistance) return false;
			hitInfo = new RaycastHit(ray.GetPoint(distance), normal, distance, this);
			return true;
		}

		internal virtual void LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.one;
		}

		/// <summary>Exact test against the local box: the ray goes to local space, where the box is
		/// axis-aligned; the line parameter stays the world distance.</summary>
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 center, size;
			LocalBox(out center, out size);
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 e = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f;
			Vector3 localNormal;
			if (!Physics.Slab(o, d, center - e, center + e, out distance, out localNormal))
			{
				normal = Vector3.zero;
				return false;
			}
			normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
			return true;
		}

		internal bool Usable()
		{
			return !mDestroyed && mEnabled && mGameObject.activeInHierarchy;
		}

		/// <summary>The Rigidbody the collider belongs to: on its object or a parent.</summary>
		internal Rigidbody Body()
		{
			for (Transform t = transform; t != null; t = t.mParent)
			{
				Rigidbody rb = t.mGameObject.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		/// <summary>The axis-aligned box around the 8 corners of a local box.</summary>
		internal static Bounds BoxBounds(Matrix4x4 localToWorld, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(localToWorld.MultiplyPoint3x4(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(localToWorld.MultiplyPoint3x4(center + corner));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = size;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		void WorldSphere(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 c;
				float r;
				WorldSphere(out c, out r);
				return new Bounds(c, Vector3.one * (2f * r));
			}
		}

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c;
			float r;
			WorldSphere(out c, out r);
			distance = 0f;
			normal = Vector3.zero;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}

	/// <summary>Tested as the box of its mesh's bounds; without a mesh, a unit box.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override void LocalBox(out Vector3 center, out Vector3 size)
		{
			if (sharedMesh == null)
			{
				base.LocalBox(out center, out size);
				return;
			}
			Bounds b = sharedMesh.bounds;
			center = b.center;
			size = b.size;
		}
	}

	public class Rigidbody : Component
	{
		[NonSerialized] public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
	}

	public struct RaycastHit
	{
		Vector3 mPoint;
		Vector3 mNormal;
		float mDistance;
		Collider mCollider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			mPoint = point;
			mNormal = normal;
			mDistance = distance;
			mCollider = collider;
		}

		public Vector3 point { get { return mPoint; } set { mPoint = value; } }
		public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
		public float distance { get { return mDistance; } set { mDistance = value; } }
		public Collider collider { get { return mCollider; } }

		/// <summary>The Rigidbody's transform if the collider has one, else the collider's.</summary>
		public Transform transform
		{
			get
			{
				if (mCollider == null) return null;
				Rigidbody rb = mCollider.Body();
				return rb != null ? rb.transform : mCollider.transform;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;

		sealed class Contact
		{
			internal Collider mA, mB;
			internal int mStep;
		}

		static readonly Dictionary<long, Contact> sContacts = new Dictionary<long, Contact>();
		static readonly HashSet<long> sIgnored = new HashSet<long>();
		static int sStep;

		static Physics()
		{
			Engine.sOnReset += () =>
			{
				sContacts.Clear();
				sIgnored.Clear();
			};
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// <summary>The nearest hit among the enabled colliders of the mask, triggers included.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				float t;
				Vector3 n;
				if (!c.Hit(ray, out t, out n) || t > distance || (found && t >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit(ray.GetPoint(t), n, t, c);
				found = true;
			}
			return found;
		}

		/// <summary>Each collider is tested as its bounds grown by the radius.</summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				b.Expand(radius * 2f);
				float t;
				Vector3 n;
				if (!Slab(ray.origin, ray.direction, b.min, b.max, out t, out n) || t > distance || (found && t >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit(ray.GetPoint(t) - n * radius, n, t, c);
				found = true;
			}
			return found;
		}

		/// <summary>The colliders whose bounds touch the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				if (c.bounds.SqrDistance(position) <= radius * radius) res.Add(c);
			}
			return res.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if ((object)collider1 == null || (object)collider2 == null) return;
			long key = Key(collider1, collider2);
			if (ignore) sIgnored.Add(key);
			else sIgnored.Remove(key);
		}

		/// <summary>Trigger events of one frame, run by Engine.Step after FixedUpdate.</summary>
		internal static void Simulate()
		{
			sStep++;
			foreach (GameObject go in Engine.AllGameObjects())
			{
				Rigidbody rb = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
				if (rb != null && !rb.isKinematic) go.transform.position += rb.velocity * Time.fixedDeltaTime;
			}
			List<Collider> all = Colliders(AllLayers);
			Bounds[] bounds = new Bounds[all.Count];
			Rigidbody[] bodies = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				bounds[i] = all[i].bounds;
				bodies[i] = all[i].Body();
			}
			List<KeyValuePair<string, Contact>> events = new List<KeyValuePair<string, Contact>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (bodies[i] == null && bodies[j] == null) continue;
					if (ReferenceEquals(a.mGameObject, b.mGameObject) || ReferenceEquals(bodies[i], bodies[j])) continue;
					long key = Key(a, b);
					if (sIgnored.Contains(key) || !bounds[i].Intersects(bounds[j])) continue;
					Contact c;
					if (sContacts.TryGetValue(key, out c))
					{
						events.Add(new KeyValuePair<string, Contact>("OnTriggerStay", c));
					}
					else
					{
						c = new Contact();
						c.mA = a;
						c.mB = b;
						sContacts[key] = c;
						events.Add(new KeyValuePair<string, Contact>("OnTriggerEnter", c));
					}
					c.mStep = sStep;
				}
			}
			// A collider disabled, deactivated or destroyed while touching gets no exit, as in Unity.
			foreach (KeyValuePair<long, Contact> pair in new List<KeyValuePair<long, Contact>>(sContacts))
			{
				if (pair.Value.mStep == sStep) continue;
				sContacts.Remove(pair.Key);
				if (pair.Value.mA.Usable() && pair.Value.mB.Usable()) events.Add(new KeyValuePair<string, Contact>("OnTriggerExit", pair.Value));
			}
			foreach (KeyValuePair<string, Contact> e in events)
			{
				Send(e.Value.mA, e.Value.mB, e.Key);
				Send(e.Value.mB, e.Value.mA, e.Key);
			}
		}

		/// <summary>Every script of the collider's object gets the event, disabled ones too.</summary>
		static void Send(Collider self, Collider other, string name)
		{
			if (self.mDestroyed || other.mDestroyed) return;
			foreach (Component comp in self.mGameObject.mComponents.ToArray())
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && !mb.mDestroyed) Engine.CallWithArg(mb, name, other);
			}
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.mInstanceId, y = b.mInstanceId;
			if (x > y)
			{
				int t = x;
				x = y;
				y = t;
			}
			return ((long)x << 32) | (uint)y;
		}

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> res = new List<Collider>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
				foreach (Component comp in go.mComponents)
				{
					Collider c = comp as Collider;
					if (c != null && c.Usable()) res.Add(c);
				}
			}
			return res;
		}

		/// <summary>Ray (unnormalized direction allowed) against an axis-aligned box: the entry
		/// parameter and the face normal. A ray starting inside the box does not hit.</summary>
		internal static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float distance, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
				}
				if (t2 < tmax) tmax = t2;
			}
			if (axis < 0 || tmin < 0f || tmax < tmin) return false;
			distance = tmin;
			normal[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}
	}
}
