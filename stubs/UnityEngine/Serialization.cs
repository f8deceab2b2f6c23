// What Unity's serializer does for the stand-in: which fields are serialized, the blank placeholders
// that stand for the objects a scene or prefab would hold, prefab descriptions read from JSON, and
// Instantiate's clone with its references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class Serialization
	{
		/// <summary>How many levels of placeholder children a scene or prefab gets.</summary>
		const int MAX_DEPTH = 3;

		const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Assembly sStubAssembly = typeof(Serialization).Assembly;

		static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object) || t == typeof(Transform);
		}

		/// <summary>The fields Unity would serialize for an object of this type, most derived first.</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> res = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool stub = t.Assembly == sStubAssembly;
				foreach (FieldInfo f in t.GetFields(FIELDS))
				{
					if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (stub || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && IsSerializableType(f.FieldType))) res.Add(f);
				}
			}
			return res;
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
		}

		// ---- placeholders ----

		/// <summary>Gives every serialized field left null a blank placeholder, as the objects a scene
		/// or prefab would have held.</summary>
		internal static void FillPlaceholders(Component comp, int depth)
		{
			FillObject(comp, comp.gameObject, depth);
		}

		/// <summary>The fields a description gave null: they hold nothing, as in a scene saved so.</summary>
		static readonly ConditionalWeakTable<object, HashSet<string>> sNone = new ConditionalWeakTable<object, HashSet<string>>();

		static void FillObject(object target, GameObject owner, int depth)
		{
			HashSet<string> none;
			sNone.TryGetValue(target, out none);
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == sStubAssembly || (none != null && none.Contains(f.Name))) continue;
				object v = f.GetValue(target);
				object nv = FillValue(f.FieldType, v, f.Name, EnumNames(f), owner, depth);
				if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
			}
		}

		static string[] EnumNames(FieldInfo f)
		{
			foreach (object a in f.GetCustomAttributes(true))
			{
				if (a.GetType().Name != "EnumArrayMapAttribute") continue;
				FieldInfo names = a.GetType().GetField("mEnumNames");
				return names == null ? null : names.GetValue(a) as string[];
			}
			return null;
		}

		static object FillValue(Type type, object value, string name, string[] enumNames, GameObject owner, int depth)
		{
			if (type == typeof(string)) return value ?? string.Empty;
			if (value != null && !type.IsArray && !IsPlainSerializable(type)) return value;
			if (type == typeof(GameObject))
			{
				return depth < MAX_DEPTH ? Child(owner, name).gameObject : null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.ContainsGenericParameters || depth >= MAX_DEPTH) return null;
				Transform child = Child(owner, name);
				if (type == typeof(Transform)) return child;
				Component c = Engine.AddComponent(child.gameObject, type, false);
				foreach (Component each in child.gameObject.mComponents.ToArray()) FillPlaceholders(each, depth + 1);
				return c;
			}
			if (type.IsArray)
			{
				if (value != null) return value;
				Type elem = type.GetElementType();
				Array arr = Array.CreateInstance(elem, enumNames == null ? 0 : enumNames.Length);
				for (int i = 0; i < arr.Length; i++) arr.SetValue(FillValue(elem, null, enumNames[i], null, owner, depth), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return value ?? Activator.CreateInstance(type);
			}
			if (IsPlainSerializable(type) && depth < MAX_DEPTH)
			{
				if (value == null) value = New(type);
				FillObject(value, owner, depth + 1);
				return value;
			}
			return value;
		}

		static Transform Child(GameObject owner, string name)
		{
			GameObject go = new GameObject(name, owner.mIsAsset);
			go.layer = owner.layer;
			go.mTransform.SetParent(owner.mTransform, false);
			return go.mTransform;
		}

		static object New(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// ---- prefab descriptions ----

		/// <summary>A prefab from its description: the component classes of its root, each with the
		/// values of its fields.</summary>
		internal static GameObject LoadPrefab(string path, string json)
		{
			JObject desc = JObject.Parse(json);
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
			int refsBefore = sRefs.Count;
			ApplyComponents(go, desc, 0);
			RefsResolve(go, refsBefore);
			return go;
		}

		static readonly List<Action<GameObject>> sRefs = new List<Action<GameObject>>();

		/// <summary>Sets the fields that a description gave as "@path" references under this root,
		/// those noted since the first-th (a prefab loaded while a scene is described has its own).</summary>
		internal static void RefsResolve(GameObject root, int first = 0)
		{
			List<Action<GameObject>> mine = sRefs.GetRange(first, sRefs.Count - first);
			sRefs.RemoveRange(first, mine.Count);
			foreach (Action<GameObject> resolve in mine) resolve(root);
		}

		/// <summary>Keys are component classes with their field values, "/Name" a child object
		/// described the same way, "#active", "#tag", "#layer", "#position" and "#rotation" (local, Euler degrees) the object's own settings; among a
		/// component's field values, "/Name" is a child, a class name another component of its object and
		/// "@a/b" the object at that path under the root.</summary>
		internal static void ApplyComponents(GameObject go, JObject desc, int depth)
		{
			foreach (JProperty prop in desc.Properties())
			{
				if (ApplySetting(go, prop)) continue;
				if (prop.Name.StartsWith("/"))
				{
					Transform child = Child(go, prop.Name.Substring(1));
					ApplyComponents(child.gameObject, ChildDesc(prop.Value), depth + 1);
					continue;
				}
				Type type = Engine.FindType(prop.Name);
				if (type == null)
				{
					Debug.LogError("Prefab " + go.name + ": no component class " + prop.Name);
					continue;
				}
				Component c = go.GetComponent(type) ?? Engine.AddComponent(go, type, false);
				ApplyValues(c, prop.Value as JObject, go, depth);
			}
			foreach (Component c in go.mComponents.ToArray()) FillPlaceholders(c, depth);
		}

		/// <summary>A "/Name" child's description: its object, or for a string "path" the description of
		/// the prefab Resources/path, so the child is an instance of that prefab.</summary>
		static JObject ChildDesc(JToken value)
		{
			if (value.Type != JTokenType.String) return (JObject)value;
			return JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.root, (string)value + ".prefab.json")));
		}

		static bool ApplySetting(GameObject go, JProperty prop)
		{
			switch (prop.Name)
			{
				case "#active": go.mActiveSelf = (bool)prop.Value; return true;
				case "#tag": go.tag = (string)prop.Value; return true;
				case "#layer": go.layer = (int)prop.Value; return true;
				case "#position": go.mTransform.localPosition = prop.Value.ToObject<Vector3>(); return true;
				case "#rotation": go.mTransform.localEulerAngles = prop.Value.ToObject<Vector3>(); return true;
				case "#prefab": return true;
			}
			return false;
		}

		static void ApplyValues(object target, JObject values, GameObject owner, int depth)
		{
			if (values == null) return;
			List<FieldInfo> fields = SerializedFields(target.GetType());
			foreach (JProperty prop in values.Properties())
			{
				if (ApplySetting(owner, prop)) continue;
				if (prop.Name.StartsWith("/"))
				{
					ApplyComponents(Child(owner, prop.Name.Substring(1)).gameObject, ChildDesc(prop.Value), depth + 1);
					continue;
				}
				FieldInfo f = fields.Find(x => x.Name == prop.Name);
				Type other = f == null ? Engine.FindType(prop.Name) : null;
				if (other != null && target is Component)
				{
					ApplyValues(owner.GetComponent(other) ?? Engine.AddComponent(owner, other, false), prop.Value as JObject, owner, depth);
					continue;
				}
				if (f == null)
				{
					Debug.LogError("Prefab " + owner.name + ": " + target.GetType().Name + " has no field " + prop.Name);
					continue;
				}
				if (prop.Value.Type == JTokenType.Null) sNone.GetOrCreateValue(target).Add(f.Name);
				if (IsRef(prop.Value, f.FieldType))
				{
					sNone.GetOrCreateValue(target).Add(f.Name);
					sRefs.Add(root => f.SetValue(target, RefFind(root, (string)prop.Value, f.FieldType)));
					continue;
				}
				f.SetValue(target, ToValue(f.FieldType, prop.Value, f.Name, EnumNames(f), owner, depth));
			}
		}

		/// <summary>"@a/b" for an object field or array element: the object at that path under the scene or prefab root,
		/// once it is built.</summary>
		static bool IsRef(JToken token, Type type)
		{
			return token.Type == JTokenType.String && ((string)token).StartsWith("@") && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
		}

		static object RefFind(GameObject root, string refPath, Type type)
		{
			Transform t = root.mTransform.Find(refPath.Substring(1));
			return t == null ? null : type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
		}

		static object ToValue(Type type, JToken token, string name, string[] enumNames, GameObject owner, int depth)
		{
			if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(TextAsset))
			{
				TextAsset text = Resources.Load((string)token) as TextAsset;
				if (text == null) Debug.LogError("Prefab " + owner.name + ": no text asset " + token);
				return text;
			}
			// "." is the object's own component of the field's type (a window its part refers to)
			if (typeof(Component).IsAssignableFrom(type) && token.Type == JTokenType.String && (string)token == ".") return owner.GetComponent(type);
			// another string names a prefab in Resources, as a scene refers to a prefab asset
			if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && token.Type == JTokenType.String)
			{
				GameObject asset = Resources.Load((string)token) as GameObject;
				if (asset == null) Debug.LogError("Prefab " + owner.name + ": no prefab " + token);
				return asset == null || type == typeof(GameObject) ? (object)asset : asset.GetComponent(type);
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				// "#prefab": true holds a prefab: an asset outside the scene, as a Resources prefab is
				bool prefab = token is JObject && (bool?)token["#prefab"] == true;
				int d = prefab ? 0 : depth + 1;
				if (prefab) Engine.sBuildingAsset++;
				try
				{
					Transform child = prefab ? new GameObject(name, true).mTransform : Child(owner, name);
					// an abstract field type takes the object's component of its kind
					if (type == typeof(GameObject) || type == typeof(Transform) || type.IsAbstract)
					{
						ApplyComponents(child.gameObject, token as JObject, d);
						return type == typeof(GameObject) ? (object)child.gameObject : child.GetComponent(type);
					}
					Component c = Engine.AddComponent(child.gameObject, type, false);
					ApplyValues(c, token as JObject, child.gameObject, d);
					foreach (Component each in child.gameObject.mComponents.ToArray()) FillPlaceholders(each, d);
					return c;
				}
				finally
				{
					if (prefab) Engine.sBuildingAsset--;
				}
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				// Missing art: a blank asset of that name.
				Object blank = (Object)Activator.CreateInstance(type, true);
				blank.name = (string)token;
				return blank;
			}
			if (type.IsArray && token is JArray)
			{
				Type elem = type.GetElementType();
				JArray items = (JArray)token;
				Array arr = Array.CreateInstance(elem, items.Count);
				for (int i = 0; i < arr.Length; i++)
				{
					string elemName = enumNames != null && i < enumNames.Length ? enumNames[i] : name + i;
					int at = i;
					if (IsRef(items[i], elem)) sRefs.Add(root => arr.SetValue(RefFind(root, (string)items[at], elem), at));
					else arr.SetValue(ToValue(elem, items[i], elemName, null, owner, depth), i);
				}
				return arr;
			}
			if (type == typeof(LayerMask)) return (LayerMask)(int)token;
			if (IsPlainSerializable(type) && token is JObject)
			{
				object obj = New(type);
				ApplyValues(obj, (JObject)token, owner, depth + 1);
				return obj;
			}
			return token.ToObject(type);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : original as GameObject;
			if (src == null) return original.CloneAsset();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject dst = CloneTree(src, null, map);
			dst.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform)) CopyFields(from, pair.Value, map);
			}
			if (position.HasValue) dst.mTransform.position = position.Value;
			if (rotation.HasValue) dst.mTransform.rotation = rotation.Value;
			dst.mActiveSelf = src.mActiveSelf;
			Engine.HierarchyActiveChanged(dst);
			return comp != null ? (Object)map[comp] : dst;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.mActiveSelf = parent == null ? false : src.mActiveSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.isStatic = src.isStatic;
			map[src] = dst;
			map[src.mTransform] = dst.mTransform;
			if (parent != null) dst.mTransform.SetParent(parent, false);
			dst.mTransform.localPosition = src.mTransform.localPosition;
			dst.mTransform.localRotation = src.mTransform.localRotation;
			dst.mTransform.localScale = src.mTransform.localScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component nc = dst.GetComponent(c.GetType());
				if (nc == null || map.ContainsValue(nc)) nc = Engine.AddComponent(dst, c.GetType(), false);
				map[c] = nc;
			}
			foreach (Transform child in src.mTransform.mChildren) CloneTree(child.mGameObject, dst.mTransform, map);
			return dst;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				f.SetValue(to, Remap(f.GetValue(from), map, 0));
			}
			Behaviour b = from as Behaviour;
			if (b != null) ((Behaviour)to).enabled = b.enabled;
		}

		static object Remap(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (o != null)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array arr = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(src.GetValue(i), map, depth), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map, depth));
				return list;
			}
			if (IsPlainSerializable(type) && depth < 8)
			{
				object copy = New(type);
				foreach (FieldInfo f in SerializedFields(type)) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
