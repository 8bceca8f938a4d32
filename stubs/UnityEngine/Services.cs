// Stand-in for the Unity engine: Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, scenes,
// QualitySettings, SystemInfo and AudioSettings. The host (Host.cs) sets what the device would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public static class Input
	{
		internal static List<Touch> current = new List<Touch>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		public static bool multiTouchEnabled = true;
		public static Vector3 acceleration { get; internal set; }
		public static Touch[] touches { get { return current.ToArray(); } }
		public static int touchCount { get { return current.Count; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		/// <summary>
		/// Fixed values here; Unity reads both from the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string bundleIdentifier { get { return "com.babycare.game"; } }
		internal static bool quit;
		// The persistent folder: GAME_PERSISTENT_DATA_PATH when set (tests point it at a temporary folder), else a folder in the home.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".babygame");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// Logs the address instead of opening it in a browser as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		/// <summary>
		/// Only sets a flag; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { quit = true; }
	}

	public static class PlayerPrefs
	{
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> read()
		{
			return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1])) : new Dictionary<string, string>();
		}
		static void write(Dictionary<string, string> prefs)
		{
			File.WriteAllLines(file, prefs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
		}
		/// <summary>
		/// Each change rewrites the whole file at once; Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		public static void SetString(string key, string value) { Dictionary<string, string> p = read(); p[key] = value; write(p); }
		public static void DeleteKey(string key) { Dictionary<string, string> p = read(); p.Remove(key); write(p); }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Type[] art = { typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Material), typeof(Font), typeof(Sprite) };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		// Registered prefabs and assets; art nobody registered is a blank placeholder named after its path.
		public static Object Load(string path, Type type)
		{
			Object found;
			if (assets.TryGetValue(path, out found) && type.IsInstanceOfType(found)) return found;
			if (found != null || !(type == typeof(Object) || art.Contains(type))) return null;
			// Unity would return null here rather than a placeholder.
			Object blank = (Object)Activator.CreateInstance(type == typeof(Object) || type == typeof(Texture) ? typeof(Texture2D) : type, true);
			blank.name = path;
			return blank;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	public static class QualitySettings
	{
		internal static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class SystemInfo
	{
		// A device the host feeds acceleration has an accelerometer.
		public static bool supportsAccelerometer { get; internal set; }
	}

	public static class AudioSettings
	{
		/// <summary>
		/// The real time since startup here, not the audio system's clock that Unity reports.
		/// </summary>
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	// Scenes are not in the repository: a scene is built by the builder the host registered under its name.
	public static class SceneManager
	{
		internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string activeScene = "";

		public static void LoadScene(string name) { LoadSceneAsync(name, LoadSceneMode.Single); }
		/// <summary>
		/// Builds the scene at once, inside this call; Unity finishes loading on a later frame.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			Action build;
			if (!builders.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return null; }
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in World.objects.ToArray())
					if (go.transform.parent == null) World.destroyNow(go);
				activeScene = name;
			}
			World.load(name, build);
			return new AsyncOperation();
		}
		public static bool UnloadScene(string name)
		{
			GameObject[] roots = World.objects.Where(go => go.transform.parent == null && go.sceneName == name).ToArray();
			foreach (GameObject go in roots) Object.Destroy(go);
			return roots.Length > 0 || builders.ContainsKey(name);
		}
	}
}
