using System;
using System.IO;
using UnityEngine;

// Keeps the saved data in step with its copy in the cloud save service. A side that changed since the last sync
// is copied to the other; when both changed, conflicting stays set until the player picks one: discardUpdate
// keeps the local data, forceUpdate (on the scene reload) loads the remote one.
public class DataSync : MonoBehaviour
{
	public static bool atLeastOneLoad;

	public string gameDataString = "game";
	public string saveName = "game";

	public event Action<bool> loaded;
	public event Action<bool> saved;

	public bool conflicting { get; protected set; }

	protected Data data { get { return MySceneManager.getCurrent().data; } }

	// The data as it stood at the last sync, on both sides.
	protected string syncedPath { get { return Path.Combine(Application.persistentDataPath, "synced_" + data.fileName); } }
	protected string synced
	{
		get { return File.Exists(syncedPath) ? File.ReadAllText(syncedPath) : null; }
		set { File.WriteAllText(syncedPath, value); }
	}

	public void startDataSync(bool force)
	{
		GameData game = data[gameDataString].data as GameData;
		if (force || game.autoSync)
			CloudSave.load(saveName, sync);
	}

	protected void sync(string remote)
	{
		string local = localText();
		string last = synced;
		bool remoteChanged = remote != null && remote != last;
		bool localChanged = local != last;
		if (remoteChanged && localChanged && remote != local)
			conflicting = true;
		else if (remoteChanged)
			apply(remote);
		else if (localChanged)
			upload(local);
	}

	public void forceUpdate()
	{
		CloudSave.load(saveName, apply);
	}

	public void loadNow()
	{
		forceUpdate();
	}

	public void discardUpdate()
	{
		upload(localText());
	}

	protected string localText()
	{
		data.save();
		return data.file.text;
	}

	protected void apply(string remote)
	{
		if (remote != null)
		{
			data.load(JSONObject.Create(remote));
			synced = remote;
			conflicting = false;
			atLeastOneLoad = true;
		}
		if (loaded != null)
			loaded(remote != null);
	}

	protected void upload(string local)
	{
		CloudSave.save(saveName, local, ok =>
		{
			if (ok)
			{
				synced = local;
				conflicting = false;
			}
			if (saved != null)
				saved(ok);
		});
	}
}
