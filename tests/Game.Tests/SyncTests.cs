/*
 * Tests syncing the game data with a cloud copy kept as a JSON file under the test folder.
 * conflict runs a forced sync to create the cloud file. It then changes the baby's name both in
 * that file and in the local data and syncs again, which the tests expect to open a conflict box.
 * The local and remote choices are SyncBoxActions that both report to one
 * TextBoxShowerSyncronizer. The local choice keeps the local data and writes it to the cloud; the
 * remote choice rebuilds the scene with the cloud data.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SyncTests : GameTest
{
	SyncBoxAction local, remote;
	TextBoxShowerSync box;

	/// <summary>
	/// Scene builder: a TextBoxShowerSync with its gui, text and input, a syncronizer pointing at
	/// it, and the two choices.
	/// </summary>
	void conflictBox(GameObject s)
	{
		box = new GameObject("syncBox").AddComponent<TextBoxShowerSync>();
		box.transform.parent = s.transform;
		box.gui = box.gameObject.AddComponent<GUITexture>();
		box.text = box.gameObject.AddComponent<MeshRenderer>();
		box.input = box.gameObject.AddComponent<InputObject>();
		TextBoxShowerSyncronizer syncronizer = s.AddComponent<TextBoxShowerSyncronizer>();
		syncronizer.box = box;
		// The box must exist before this, because each choice copies the box field when it is
		// built.
		local = choice(s, syncronizer, false);
		remote = choice(s, syncronizer, true);
	}

	SyncBoxAction choice(GameObject s, TextBoxShowerSyncronizer syncronizer, bool isRemote)
	{
		SyncBoxAction action = new GameObject(isRemote ? "remote" : "local").AddComponent<SyncBoxAction>();
		action.transform.parent = s.transform;
		action.syncronizer = syncronizer;
		action.box = box;
		action.remote = isRemote;
		return action;
	}

	// The baby's name changed on both sides since the last sync.
	DataSync conflict(MySceneManager manager)
	{
		DataSync sync = manager.dataSync;
		// This first forced sync writes the cloud file that is read on the next line.
		sync.startDataSync(true);
		string cloud = Path.Combine(folder, "cloud", "game.json");
		JSONObject copy = JSONObject.Create(File.ReadAllText(cloud));
		copy["baby"].SetField("name", JSONObject.StringObject("Remote"));
		File.WriteAllText(cloud, copy.ToString());
		BabyData baby = MySceneManager.getCurrent().data["baby"].data as BabyData;
		baby.name = "Local";
		// The name is also changed locally, so both sides differ from the last sync.
		baby.change();
		sync.startDataSync(true);
		// One frame lets the conflict box open before the caller checks it.
		Host.frame();
		return sync;
	}

	static string babyName() { return (MySceneManager.getCurrent().data["baby"].data as BabyData).name; }

	[Fact]
	public void J03_ChangesOnBothSidesConflictAndTheLocalChoiceKeepsTheLocalData()
	{
		DataSync sync = conflict(startGame("room", conflictBox));
		Assert.True(sync.conflicting);
		Assert.True(box.gui.enabled);

		local.SendMessage("ActionSelected");
		Host.frames(3);

		Assert.False(sync.conflicting);
		Assert.Equal("Local", babyName());
		// The cloud file now holds the local name too.
		Assert.Equal("Local", JSONObject.Create(File.ReadAllText(Path.Combine(folder, "cloud", "game.json")))["baby"]["name"].str);
	}

	[Fact]
	public void J03_TheBoxClosedBeforeItsChoicesShowStaysClosed()
	{
		conflict(startGame("room", conflictBox));
		local.SendMessage("ActionSelected");
		// The choice comes right after the box opens, and even 90 frames later its input and gui
		// stay off and the input stack has left exclusive mode.
		Host.frames(90);
		Assert.False(box.input.enabled || box.gui.enabled);
		Assert.False(MySceneManager.getCurrent().inputStack.exclusiveMode);
	}

	[Fact]
	public void TheRemoteChoiceReloadsTheSceneWithTheRemoteData()
	{
		// The room is registered so that the remote choice has a scene to reload.
		Host.scene("room", () => scene("room", null));
		DataSync sync = conflict(startGame("room", conflictBox));
		SwapScene before = MySceneManager.getCurrent();

		remote.SendMessage("ActionSelected");
		Host.frames(5);

		Assert.False(sync.conflicting);
		// A different SwapScene instance shows that the scene was rebuilt.
		Assert.NotSame(before, MySceneManager.getCurrent());
		Assert.Equal("Remote", babyName());
	}

	[Fact]
	public void AChangeOnOneSideIsCopiedToTheOther()
	{
		DataSync sync = startGame("room").dataSync;
		sync.startDataSync(true);
		string cloud = Path.Combine(folder, "cloud", "game.json");
		JSONObject copy = JSONObject.Create(File.ReadAllText(cloud));
		copy["baby"].SetField("name", JSONObject.StringObject("Remote"));
		File.WriteAllText(cloud, copy.ToString());

		// Only the cloud side changed, so this sync copies the name in without a conflict.
		sync.startDataSync(true);

		Assert.False(sync.conflicting);
		Assert.Equal("Remote", babyName());
		Assert.True(DataSync.atLeastOneLoad);
	}
}

public class AutoSyncTests : GameTest
{
	[Fact]
	public void WithoutAutoSyncOnlyAForcedSyncReachesTheCloud()
	{
		DataSync sync = startGame("room").dataSync;
		(MySceneManager.getCurrent().data["game"].data as GameData).autoSync = false;
		string cloud = Path.Combine(folder, "cloud", "game.json");

		// With autoSync off, an unforced sync writes no cloud file, and a forced one creates it.
		sync.startDataSync(false);
		Assert.False(File.Exists(cloud));
		sync.startDataSync(true);
		Assert.True(File.Exists(cloud));
	}
}
