// Stand-in for the Unity engine: the engine's own side of the player loop (the objects alive, the frame order,
// deferred destruction) and the name-based calls behind messages, as the engine does them by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class World
	{
		internal class Invocation { public MonoBehaviour owner; public string methodName; public float time, repeat; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		internal static bool buildingAsset;
		internal static string buildingScene;
		internal static List<GameObject> loading;

		// Builds objects as a scene load does: every object exists with its fields set before any Awake runs.
		internal static void load(string scene, Action build)
		{
			string before = buildingScene;
			List<GameObject> outer = loading;
			List<GameObject> built = loading = new List<GameObject>();
			buildingScene = scene ?? buildingScene;
			try { build(); }
			finally { buildingScene = before; loading = outer; }
			foreach (GameObject go in built) go.loading = false;
			foreach (GameObject go in built)
				if (!go.destroyed && go.activeInHierarchy && (go.transform.parent == null || !built.Contains(go.transform.parent.gameObject)))
					activated(go, true);
		}

		internal static void call(Component c, string method)
		{
			if (!(c is MonoBehaviour)) return;
			object result = Messages.invoke(c, method, null, false, false);
			if (result is IEnumerator e && !c.destroyed) ((MonoBehaviour)c).StartCoroutine(e);
		}

		// OnDisable follows only an OnEnable, as in the engine (a behaviour disabled in its Awake gets neither).
		internal static void enable(Component c)
		{
			if (c.onEnabled) return;
			c.onEnabled = true;
			call(c, "OnEnable");
		}

		internal static void disable(Component c)
		{
			if (!c.onEnabled) return;
			c.onEnabled = false;
			call(c, "OnDisable");
		}

		internal static void awaken(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			call(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) enable(c);
		}

		internal static void activated(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (active)
				{
					if (!c.awoken) awaken(c);
					else if (c is Behaviour b && b.enabled) enable(c);
				}
				else if (c.awoken)
				{
					disable(c);
					stopCoroutines(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) activated(child.gameObject, active);
		}

		static void stopCoroutines(Component c)
		{
			foreach (Coroutine r in coroutines) if (r.owner == c) r.done = true;
		}

		internal static void destroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) destroyNow(c);
				go.transform.detach();
				go.destroyed = true;
				go.transform.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				disable(comp);
				if (comp.awoken) call(comp, "OnDestroy");
				stopCoroutines(comp);
				invokes.RemoveAll(i => i.owner == comp);
				comp.gameObject.components.Remove(comp);
			}
			obj.destroyed = true;
		}

		static IEnumerable<Component> alive()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && c.awoken && go.activeInHierarchy && !(c is Behaviour b && !b.enabled)) yield return c;
		}

		static void each(string method)
		{
			foreach (Component c in alive()) if (c.started || !(c is MonoBehaviour)) call(c, method);
		}

		internal static void frame()
		{
			foreach (Component c in alive())
				if (!c.started && c is MonoBehaviour) { c.started = true; call(c, "Start"); }
			// FixedUpdate runs exactly once per frame in this stub, while Unity runs it on a fixed
			// timestep, so a frame can hold zero, one or several FixedUpdate calls.
			each("FixedUpdate");
			Physics.updateTriggers();
			each("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				if (!i.owner.destroyed) Messages.invoke(i.owner, i.methodName, null, false, true);
			}
			runCoroutines(false);
			foreach (Component c in alive()) c.engineUpdate();
			each("LateUpdate");
			// OnGUI is called once per frame here, while Unity calls it once for each GUI event,
			// which can happen several times in a frame.
			each("OnGUI");
			runCoroutines(true);
			foreach (KeyValuePair<float, Object> d in destroyQueue.ToArray())
				if (d.Key <= Time.time) { destroyQueue.Remove(d); destroyNow(d.Value); }
		}

		static void runCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.ready(endOfFrame)) c.step();
			coroutines.RemoveAll(c => c.done);
		}
	}

	static class Messages
	{
		static Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] find(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return cache[key] = list.ToArray();
		}

		internal static bool handles(Component c, string name) { return find(c.GetType(), name).Length > 0; }

		// Calls the method by name as the engine does: 0 or 1 argument, a value is not passed to a method
		// without a parameter, and a parameter is never filled with a C# default.
		internal static object invoke(Component c, string name, object value, bool hasValue, bool log = true)
		{
			MethodInfo[] methods = find(c.GetType(), name);
			if (methods.Length == 0) return null;
			MethodInfo m = null;
			if (hasValue) m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && accepts(x.GetParameters()[0].ParameterType, value));
			if (m == null) m = methods.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null)
			{
				if (log) Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + (hasValue ? ": the argument does not match." : ". Calling function " + name + " with no parameters but the function requires 1."));
				return null;
			}
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static bool accepts(Type t, object value) { return value == null ? !t.IsValueType : t.IsInstanceOfType(value); }

		internal static void send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !(c is MonoBehaviour) || !handles(c, name)) continue;
					received = true;
					object result = invoke(c, name, value, value != null);
					if (result is IEnumerator e && !c.destroyed) ((MonoBehaviour)c).StartCoroutine(e);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
