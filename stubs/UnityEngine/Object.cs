// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object, with the engine's
// null semantics (a destroyed object equals null), Instantiate, Destroy and the Find calls, and the attributes src/ uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base object with an instance id and a destroyed flag that makes == and the bool conversion
	/// treat it as null. Instantiate copies a GameObject hierarchy through Cloner and points
	/// references into it at the copies. Destroy only queues the object in World with a due time.
	/// </summary>
	public class Object
	{
		static int nextId;
		[NonSerialized] internal int instanceId = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other is Object o && this == o); }
		public override int GetHashCode() { return instanceId; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull(a), bn = isNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (isNull(obj)) return;
			World.destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in World.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static Object Instantiate(Object original)
		{
			if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return Cloner.copyAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.cloneHierarchy(go, null, map);
			clone.name = go.name + "(Clone)";
			Cloner.copyFields(map);
			World.activated(clone, clone.activeInHierarchy);
			return original is Component ? map[original] : clone;
		}
	}

	// Copies a GameObject hierarchy as the engine's serializer does: public and [SerializeField] fields, with
	// references into the copied hierarchy pointing at the copies.
	static class Cloner
	{
		internal static GameObject cloneHierarchy(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(go.name);
			clone.tag = go.tag;
			clone.layer = go.layer;
			clone.activeSelfField = go.activeSelf;
			if (go.transform is RectTransform) clone.AddComponent(typeof(RectTransform));
			map[go] = clone;
			map[go.transform] = clone.transform;
			if (parent != null) clone.transform.attach(parent);
			foreach (Component c in go.components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.attachTo(clone);
				initialize(cc);
				map[c] = cc;
			}
			foreach (Transform child in go.transform.children.ToArray()) cloneHierarchy(child.gameObject, clone.transform, map);
			return clone;
		}

		internal static void copyFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> p in map.ToArray())
				if (p.Key is Component) copyObject(p.Key, p.Value, map);
		}

		internal static Object copyAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			copyObject(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void copyObject(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!serialized(f)) continue;
					f.SetValue(to, copyValue(f.GetValue(from), f.FieldType, map));
				}
			}
		}

		// As the engine's serializer leaves a new component: no serialized field is null but object references.
		internal static void initialize(object o, int depth = 0)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!serialized(f) || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					Type ft = f.FieldType;
					object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
						: ft.IsClass && ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
					if (v == null) continue;
					if (!(v is string) && !(v is Array) && !(v is IList)) initialize(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		static bool serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return serializable(f.FieldType);
		}

		static bool serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsInterface || t.IsAbstract) return false;
			return t.IsSerializable || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		static object copyValue(object v, Type type, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(copyValue(a.GetValue(i), null, map), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(copyValue(e, null, map));
				return copy;
			}
			if (v.GetType().IsValueType && v.GetType().Assembly == typeof(Object).Assembly) return v;
			if (!serializable(v.GetType())) return v;
			object c = Activator.CreateInstance(v.GetType(), true);
			copyObject(v, c, map);
			return c;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Holds the required types in one array, while Unity's attribute exposes them as three
		/// separate fields.
		/// </summary>
		public Type[] types;
		public RequireComponent(Type a) { types = new[] { a }; }
		public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
		public RequireComponent(Type a, Type b, Type c) { types = new[] { a, b, c }; }
	}
}
