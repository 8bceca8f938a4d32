/*
 * Drives the options scene through taps and restarts. restart resets the host, registers the
 * stanzetta scene and starts options built by options(), then runs two frames. Because options()
 * refills the fields each time, assertions after a restart read the new scene's objects. The tests
 * check that music, sync and shadow choices persist and show after a restart. They also check that
 * the cloud save and load round trip, that erase clears the account and its backup, and that
 * continue loads stanzetta.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Builders;

// The options scene: pairs of choices (music, auto sync, shadows), the cloud save and load, the account's erase,
// and the menu's continue button that changeContinue shows while there is an account.
public class OptionsTests : GameTest
{
	/// <summary>
	/// Set by options() on each restart so assertions can read the live scene's selections, failure
	/// box and menu.
	/// </summary>
	SelectableText musicOff, syncOff, shadowsOn;
	TextBoxShower failed;
	changeContinue menu;

	/// <summary>
	/// Every option is a 100 by 60 action button with a TextMeshPro text.
	/// </summary>
	static GameObject option(GameObject s, string name, float x, float y)
	{
		GameObject go = actionButton(s, name, new Rect(x, y, 100, 60));
		go.AddComponent<TMPro.TextMeshPro>();
		return go;
	}

	// A choice of two: each tapped is selected and deselects the other.
	static SelectableText[] pair(GameObject s, string name, float y)
	{
		SelectableText on = option(s, name + " on", 0, y).AddComponent<SelectableText>();
		SelectableText off = option(s, name + " off", 200, y).AddComponent<SelectableText>();
		on.disableTexts = new[] { off };
		off.disableTexts = new[] { on };
		return new[] { on, off };
	}

	static ChangeOptions change(GameObject go, GameObject s)
	{
		ChangeOptions change = go.AddComponent<ChangeOptions>();
		change.scene = s.GetComponent<SwapScene>();
		return change;
	}

	/// <summary>
	/// Rows by y: music 0, sync 100, shadows 200, cloud save, load and erase 400; in each pair the
	/// "on" choice sits at x 0 and "off" at x 200.
	/// </summary>
	void options(GameObject s)
	{
		SelectableText[] music = pair(s, "music", 0), sync = pair(s, "sync", 100);
		// Index 0 is "on" and 1 is "off": ChangeOptions stores i == 0, and SyncronizeOptions is
		// told which stored value this choice stands for.
		for (int i = 0; i < 2; i++)
		{
			ChangeOptions m = change(music[i].gameObject, s), a = change(sync[i].gameObject, s);
			m.changeMusic = a.changeSync = true;
			m.music = a.sync = i == 0;
			SyncronizeOptions shownMusic = music[i].gameObject.AddComponent<SyncronizeOptions>(), shownSync = sync[i].gameObject.AddComponent<SyncronizeOptions>();
			shownMusic.scene = shownSync.scene = m.scene;
			shownMusic.music = shownSync.sync = i == 0;
			shownMusic.noMusic = shownSync.noSync = i == 1;
		}
		musicOff = music[1];
		syncOff = sync[1];
		SelectableText[] shadows = pair(s, "shadows", 200);
		shadows[0].gameObject.AddComponent<ChangeShadowAction>().shadows = true;
		shadows[1].gameObject.AddComponent<ChangeShadowAction>();
		shadowsOn = shadows[0];

		menu = child(s, "menu").AddComponent<changeContinue>();
		// continue and new game share one rect at (1000, 600); the test expects changeContinue to
		// show only one, so a tap at (1050, 630) hits whichever is visible.
		menu.continueGame = option(menu.gameObject, "continue", 1000, 600);
		ContinueAction proceed = menu.continueGame.AddComponent<ContinueAction>();
		proceed.swapScene = s.GetComponent<SwapScene>();
		menu.newGame = option(menu.gameObject, "new game", 1000, 600);
		failed = box(s, "failed");
		foreach (string cloud in new[] { "save", "load" })
		{
			// save sits at x 0 and load at x 200; failures go to the failed box, and the menu is
			// passed so continue can follow the account state.
			ChangeOptions c = change(option(s, cloud, cloud == "save" ? 0 : 200, 400), s);
			c.save = cloud == "save";
			c.load = !c.save;
			c.retrieveBox = failed;
			c.continueButton = menu;
		}
		GameObject erase = option(s, "erase", 400, 400);
		ChangeOptions e = change(erase, s);
		erase.AddComponent<SelectableText>();
		e.eraseAccount = true;
		e.change = menu;
	}

	/// <summary>
	/// Reads the GameData stored under "game" in the current scene's data, so it reflects the
	/// latest restart.
	/// </summary>
	GameData game { get { return MySceneManager.getCurrent().data["game"].data as GameData; } }

	void restart()
	{
		Host.reset();
		// Registers stanzetta so the continue button has a scene to load.
		Host.scene("stanzetta", () => scene("stanzetta", null));
		startGame("options", options);
		Host.frames(2);
	}

	[Fact]
	public void J49_MusicSyncAndShadowsAreSavedAndShownSoAfterARestart()
	{
		restart();
		// Taps music off (250, 30), sync off (250, 130) and shadows on (50, 230), then gives two
		// frames before restarting.
		tap(new Vector2(250, 30));
		tap(new Vector2(250, 130));
		tap(new Vector2(50, 230));
		Host.frames(2);
		restart();
		Assert.Equal(new[] { false, false, true }, new[] { game.withMusic, game.autoSync, game.withShadows });
		Assert.True(musicOff.activated && syncOff.activated && shadowsOn.activated);
		// The paired "on" choices for music and sync must be deselected after the restart.
		Assert.False(musicOff.disableTexts[0].activated || syncOff.disableTexts[0].activated);
	}

	[Fact]
	public void J49_TheCloudSavesAndLoadsTheGameEraseClearsTheAccountAndContinueLoadsTheRoom()
	{
		Data saved = null;
		// Saves data with an account and a last backup two days old before the scene starts, so
		// the menu is expected to show continue.
		Host.build(() => saved = new GameObject("data").AddComponent<Data>());
		(saved["game"].data as GameData).withAccount = true;
		(saved["game"].data as GameData).lastBackup = System.DateTime.Now.AddDays(-2);
		saved.save();
		restart();
		Assert.True(menu.continueGame.activeSelf && !menu.newGame.activeSelf);

		// Save writes cloud/game.json under folder; the test edits the baby's name there, and load
		// must bring "Remote" back with the failure box hidden.
		tap(new Vector2(50, 430));
		string cloud = Path.Combine(folder, "cloud", "game.json");
		JSONObject copy = JSONObject.Create(File.ReadAllText(cloud));
		copy["baby"].SetField("name", JSONObject.StringObject("Remote"));
		File.WriteAllText(cloud, copy.ToString());
		tap(new Vector2(250, 430));
		Assert.Equal("Remote", (MySceneManager.getCurrent().data["baby"].data as BabyData).name);
		Assert.False(failed.gui.enabled);

		tap(new Vector2(1050, 630));
		Host.frames(10);
		Assert.Equal("stanzetta", MySceneManager.getCurrent().sceneName);

		restart();
		// After a restart backup1 exists; erase at (450, 430) must clear the account and that
		// backup and bring new game back.
		Assert.True(MySceneManager.getCurrent().data.backup1.exists);
		tap(new Vector2(450, 430));
		Host.frames(2);
		Assert.False(game.withAccount || MySceneManager.getCurrent().data.backup1.exists);
		Assert.True(menu.newGame.activeSelf && !menu.continueGame.activeSelf);
	}
}
