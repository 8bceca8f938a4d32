using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The saved blocks of the game: data[key].data is the live BaseData block of that key. The blocks are loaded
// from a file under the persistent data path on start and written back by save(); a changed block is saved at
// the next frame once the scene allows it (canChangeSaving). Once a day the previous save becomes a backup.
public class Data : MonoBehaviour
{
	// The blocks and their types (the prefab that named them is not in the repository).
	protected static readonly string[] keys = { "game", "baby", "babyStatus", "objects", "room", "language", "objectives", "playGames", "social", "dressed" };
	protected static readonly Type[] types = { typeof(GameData), typeof(BabyData), typeof(BabyStatusData), typeof(ObjectsData), typeof(RoomData),
		typeof(Language.LanguageData), typeof(ObjectiveManager.ObjectiveData), typeof(PlayGames.PlayGamesData), typeof(Social.SocialData),
		typeof(CharacterManageDresses.DressingData) };

	public string fileName = "data.json";
	public string gameDataString = "game";
	public float backupDays = 1f;
	[HideInInspector]
	public bool canChangeSaving;

	public SaveFile file { get; protected set; }
	public SaveFile backup1 { get; protected set; }
	public SaveFile backup2 { get; protected set; }

	protected List<DataField> fields;
	protected JSONObject loaded;

	public DataField this[string key]
	{
		get
		{
			initialize();
			DataField field = fields.Find(f => f.key == key);
			if (field == null)
			{
				field = gameObject.AddComponent<DataField>();
				field.key = key;
				fields.Add(field);
			}
			return field;
		}
	}

	protected void Awake()
	{
		initialize();
	}

	protected void initialize()
	{
		if (fields != null)
			return;
		fields = new List<DataField>();
		file = new SaveFile(fileName);
		backup1 = new SaveFile("backup1_" + fileName);
		backup2 = new SaveFile("backup2_" + fileName);
		loaded = file.read();
		for (int i = 0; i < keys.Length; i++)
			this[keys[i]].data = (BaseData)Activator.CreateInstance(types[i]);
	}

	protected void Update()
	{
		if (canChangeSaving && fields.Exists(f => f.changed))
			save();
	}

	// Loads the saved node of this key, if there is one, into its block.
	public void loadBlock(string key, BaseData block)
	{
		JSONObject node = loaded == null ? null : loaded[key];
		if (node != null && node.type == JSONObject.Type.OBJECT)
			block.load(ref node);
	}

	public void save()
	{
		initialize();
		makeBackup();
		JSONObject root = JSONObject.Create(JSONObject.Type.OBJECT);
		foreach (DataField field in fields)
		{
			if (field.data == null)
				continue;
			JSONObject node = JSONObject.Create(JSONObject.Type.OBJECT);
			field.data.save(ref node);
			root.SetField(field.key, node);
			field.changed = false;
		}
		file.write(root);
		loaded = root;
	}

	// Loads every block from saved data (a backup or the cloud copy) and saves it as the game's data.
	public void load(JSONObject root)
	{
		initialize();
		loaded = root;
		foreach (DataField field in fields)
			if (field.data != null)
				loadBlock(field.key, field.data);
		GameData game = this[gameDataString].data as GameData;
		game.backup1 = backup1.exists;
		game.backup2 = backup2.exists;
		save();
	}

	protected void makeBackup()
	{
		GameData game = this[gameDataString].data as GameData;
		if (!file.exists || DateTime.Now - game.lastBackup < TimeSpan.FromDays(backupDays))
			return;
		bool first = !backup1.exists || (backup2.exists && backup1.time <= backup2.time);
		(first ? backup1 : backup2).write(file.read());
		game.backup1 = backup1.exists;
		game.backup2 = backup2.exists;
		game.lastBackup = DateTime.Now;
	}

	public bool backupReady(int n)
	{
		initialize();
		return (n == 1 ? backup1 : backup2).exists;
	}

	public void loadBackup(int n)
	{
		if (backupReady(n))
			load((n == 1 ? backup1 : backup2).read());
	}

	// A file of saved data under the persistent data path.
	public class SaveFile
	{
		protected string path;

		public SaveFile(string name)
		{
			path = Path.Combine(Application.persistentDataPath, name);
		}

		public bool exists { get { return File.Exists(path); } }
		public DateTime time { get { return File.GetLastWriteTimeUtc(path); } }
		public string text { get { return exists ? File.ReadAllText(path) : null; } }

		public JSONObject read()
		{
			return exists ? JSONObject.Create(File.ReadAllText(path)) : null;
		}

		public void write(JSONObject root)
		{
			File.WriteAllText(path, root.ToString());
		}

		public void deleteSave()
		{
			if (exists)
				File.Delete(path);
		}
	}
}
