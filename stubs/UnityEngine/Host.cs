// The host's side of the engine stand-in (Unity's player loop and device): advances frames, feeds touches, keys,
// acceleration and typing, registers prefabs and scene builders, tells whether the game quit and which coroutines
// run, and resets the world between runs.
// Nothing in src/ calls it; example/ and the tests do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static List<Touch> pending = new List<Touch>();

		// Runs n frames of dt seconds each.
		public static void frames(int n, float dt = 1f / 30f)
		{
			for (int i = 0; i < n; i++) frame(dt);
		}

		public static void frame(float dt = 1f / 30f)
		{
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;
			beginInput(dt);
			World.frame();
			Input.keysBefore = new HashSet<KeyCode>(Input.keys);
			if (typedInto != null) { typedInto.done = true; typedInto.active = false; typedInto = null; }
		}

		// A finger's event, seen by the game on the next frame; a finger with no event stays Stationary until it ends.
		public static void touch(int fingerId, TouchPhase phase, Vector2 position)
		{
			pending.Add(new Touch { fingerId = fingerId, phase = phase, position = position });
		}

		public static void key(KeyCode key, bool down)
		{
			if (down) Input.keys.Add(key); else Input.keys.Remove(key);
		}

		public static void acceleration(Vector3 a) { Input.acceleration = a; SystemInfo.supportsAccelerometer = true; }

		// The user types text and presses done: into the on-screen keyboard the game opened last while it is open
		// (the game sees the text on the next frame and done on the one after), else into the GUI control that has the focus.
		public static void type(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.last;
			if (k != null && k.active && !k.done) { k.text += text; typedInto = k; }
			else GUI.typed += text;
		}
		static TouchScreenKeyboard typedInto;
		public static void screen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void platform(RuntimePlatform p) { Application.platform = p; }

		static void beginInput(float dt)
		{
			List<Touch> fingers = Input.current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; t.deltaTime = dt; return t; }).ToList();
			foreach (Touch e in pending)
			{
				int i = fingers.FindIndex(t => t.fingerId == e.fingerId);
				Touch t = i >= 0 ? fingers[i] : new Touch { fingerId = e.fingerId, position = e.position, tapCount = 1 };
				t.deltaPosition = e.position - t.position;
				t.position = e.position;
				t.phase = e.phase;
				t.deltaTime = dt;
				if (i >= 0) fingers[i] = t; else fingers.Add(t);
			}
			pending.Clear();
			Input.current = fingers;
		}

		// A prefab for Resources.Load: built as an asset, so nothing of it wakes until it is instantiated.
		public static GameObject prefab(string path, Action<GameObject> build)
		{
			World.buildingAsset = true;
			try
			{
				GameObject go = new GameObject(path.Split('/').Last());
				build(go);
				Resources.assets[path] = go;
				return go;
			}
			finally { World.buildingAsset = false; }
		}

		// Whether the game has quit (Application.Quit).
		public static bool quitted { get { return Application.quit; } }

		// The coroutines this behaviour still runs, as the editor's debugger lists them.
		public static int coroutines(MonoBehaviour owner) { return World.coroutines.Count(c => c.owner == owner && !c.done); }

		public static AnimationClip animationClip(string name, float length) { return new AnimationClip { name = name, m_length = length }; }
		public static AudioClip audioClip(string name, float length) { return new AudioClip { name = name, m_length = length }; }

		// A scene the game may load by name: the builder creates its objects.
		public static void scene(string name, Action build) { SceneManager.builders[name] = build; }

		// Creates objects as a loaded scene does: all of them exist, with their fields set, before any Awake runs.
		public static void build(Action build) { World.load(null, build); }

		public static void reset()
		{
			World.objects.Clear();
			World.coroutines.Clear();
			World.invokes.Clear();
			World.destroyQueue.Clear();
			World.loading = null;
			World.buildingScene = null;
			Resources.assets.Clear();
			SceneManager.builders.Clear();
			SceneManager.activeScene = "";
			Physics.reset();
			pending.Clear();
			Input.current.Clear();
			Input.keys.Clear();
			Input.keysBefore.Clear();
			Input.acceleration = Vector3.zero;
			SystemInfo.supportsAccelerometer = false;
			TouchScreenKeyboard.last = typedInto = null;
			GUI.typed = "";
			GUI.focused = GUI.nextName = null;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Application.quit = false;
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}
}
