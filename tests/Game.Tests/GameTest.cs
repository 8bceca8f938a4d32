using System;
using System.IO;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world, unpaid, logged out of Facebook and Play Games, with no notification
// scheduled, with its own persistent folder, and reads what the game logs.
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	/// <summary>
	/// A new folder per test keeps saves, prefs and backups from leaking between tests.
	/// </summary>
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Console.Out is process-wide, which is why it is restored in Dispose and why tests run one at
	/// a time.
	/// </summary>
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		Host.reset();
		Prime31.IAP.androidPurchasedItems.Clear();
		Prime31.PlayGameServices.testSignIn(null, null);
		Prime31.PlayGameServices.signOut();
		Facebook.Unity.FB.LogOut();
		UTNotifications.Manager.Instance.CancelAllNotifications();
		UTNotifications.Manager.Instance.SetNotificationsEnabled(true);
		// Must be set before any Data is built, so saves go to this test's folder and the cloud
		// copy to a subfolder.
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
		Environment.SetEnvironmentVariable("GAME_CLOUD_SAVE_PATH", Path.Combine(folder, "cloud"));
		Console.SetOut(log);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		// The check covers tests that never write anything to disk.
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	/// <summary>
	/// Splitting on both characters with empty entries removed keeps "\r\n" endings from producing
	/// blank lines.
	/// </summary>
	protected string[] lines() { return log.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries); }

	// What the game's first scene holds: the "SceneManager" object with its services and a first SwapScene,
	// which fill adds to; the TouchManager prefab; services adds to the SceneManager object. Runs the first frame.
	protected MySceneManager startGame(string sceneName, Action<GameObject> fill = null, Action<GameObject> services = null)
	{
		Host.prefab("TouchManager", go => go.AddComponent<EasyTouch>());
		MySceneManager manager = null;
		Host.build(() =>
		{
			GameObject root = new GameObject("SceneManager");
			manager = root.AddComponent<MySceneManager>();
			manager.dataSync = root.AddComponent<DataSync>();
			service<Data>(root, "data");
			service<BackStack>(root, "backStack");
			service<Wait>(root, "waiter");
			service<Destroyer>(root, "destroyer");
			service<InputManager>(root, "input");
			service<PlayGames>(root, "playGames");
			LanguageSelector i18n = service<LanguageSelector>(root, "internationalization");
			Language english = service<Language>(i18n.gameObject, "English");
			english.lang = "English";
			LanguageEntry entry = i18n.GetComponent<LanguageEntry>();
			entry.language = english;
			entry.defaultLanguage = true;
			entry.branch = english.gameObject.AddComponent<InternationalizationGroup>();
			// Built in the same pass as the services, so the scene is registered before the first
			// frame starts it.
			manager.firstScene = scene(sceneName, fill);
			if (services != null) services(root);
		});
		// One frame lets the first scene start before the test acts.
		Host.frame();
		return manager;
	}

	protected static SwapScene scene(string sceneName, Action<GameObject> fill)
	{
		GameObject go = new GameObject(sceneName);
		go.tag = "scene";
		SwapScene scene = go.AddComponent<SwapScene>();
		scene.sceneName = sceneName;
		go.AddComponent<InputStack>();
		// Runs after InputStack is added, so fill can look it up on the scene object.
		if (fill != null) fill(go);
		return scene;
	}

	protected static T service<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}
}
