// Stand-in for the cloud save service behind DataSync (a server): the saved games are files in a folder on
// this machine, $GAME_CLOUD_SAVE_PATH when set, else "cloud" under the persistent data path.
using System;
using System.IO;
using UnityEngine;

public static class CloudSave
{
	public static string folder
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("GAME_CLOUD_SAVE_PATH");
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Application.persistentDataPath, "cloud");
			Directory.CreateDirectory(path);
			return path;
		}
	}

	// Answers with the saved text, or null when nothing is saved under that name.
	public static void load(string name, Action<string> done)
	{
		string path = Path.Combine(folder, name + ".json");
		done(File.Exists(path) ? File.ReadAllText(path) : null);
	}

	public static void save(string name, string text, Action<bool> done)
	{
		File.WriteAllText(Path.Combine(folder, name + ".json"), text);
		done(true);
	}
}
