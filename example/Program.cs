// The host's part of the start, as the engine does it when it loads the game's first scene: the scenes and
// prefabs are not in the repository, so they are registered here, then frames run and the game's own objects
// are read to show what happened.
using System;
using HedgehogTeam.EasyTouch;
using UnityEngine;

static class Program
{
	// The prefabs that SwapScene loads from Resources when the SceneManager does not hold them yet.
	static void registerPrefabs()
	{
		Host.prefab("TouchManager", go => go.AddComponent<EasyTouch>());
		Host.prefab("data", go => go.AddComponent<Data>());
		Host.prefab("backStack", go => go.AddComponent<BackStack>());
		Host.prefab("waiter", go => go.AddComponent<Wait>());
		Host.prefab("destroyer", go => go.AddComponent<Destroyer>());
		Host.prefab("input", go => go.AddComponent<InputManager>());
		Host.prefab("internationalization", go =>
		{
			GameObject english = new GameObject("English");
			english.transform.parent = go.transform;
			Language language = english.AddComponent<Language>();
			language.lang = "English";
			LanguageEntry entry = go.AddComponent<LanguageSelector>().GetComponent<LanguageEntry>();
			entry.language = language;
			entry.defaultLanguage = true;
			entry.branch = english.AddComponent<InternationalizationGroup>();
		});
	}

	// A scene: its SwapScene fades it in; with a next scene, it moves on after a while.
	static SwapScene scene(string name, string next = null, string continueWith = null)
	{
		GameObject go = new GameObject(name);
		go.tag = "scene";
		SwapScene swap = go.AddComponent<SwapScene>();
		swap.sceneName = name;
		go.AddComponent<InputStack>();
		FadeScene fade = go.AddComponent<FadeScene>();
		fade.fadeEffect = go.AddComponent<FullscreenFade>();
		fade.fadeTime = 1f;
		if (next != null)
		{
			SwapSceneAfterTime after = go.AddComponent<SwapSceneAfterTime>();
			after.sceneName = next;
			after.continueSceneName = continueWith;
			after.time = 2f;
		}
		return swap;
	}

	static void Main()
	{
		registerPrefabs();
		Host.scene("creation", () => scene("creation"));
		Host.scene("stanzetta", () => scene("stanzetta"));
		Host.build(() =>
		{
			GameObject root = new GameObject("SceneManager");
			MySceneManager manager = root.AddComponent<MySceneManager>();
			manager.dataSync = root.AddComponent<DataSync>();
			manager.firstScene = scene("splash", "creation", "stanzetta");
		});

		SwapScene loaded = null;
		bool covered = false, started = false;
		for (int frame = 0; frame < 300; frame++)
		{
			Host.frame();
			SwapScene current = MySceneManager.getCurrent();
			if (current == null)
				continue;
			float fade = current.GetComponent<FullscreenFade>().factor;
			if (current != loaded)
			{
				if (!started)
				{
					started = true;
					GameData game = current.data["game"].data as GameData;
					Console.WriteLine("saved game read on start: account " + game.withAccount + ", tutorial " + game.withTutorial);
				}
				Console.WriteLine("frame " + frame + ": scene '" + current.sceneName + "' loaded");
				loaded = current;
				covered = false;
			}
			covered |= fade == 1f;
			if (covered && fade == 0f)
			{
				Console.WriteLine("frame " + frame + ": scene '" + current.sceneName + "' swapped in (its fade went from covered to clear)");
				covered = false;
			}
		}
		Console.WriteLine("current scene at the end: '" + MySceneManager.getCurrent().sceneName + "'");
	}
}
