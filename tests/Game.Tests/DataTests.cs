/*
 * Two save round trips through Data. The first saves the creation form's result with added coins
 * and reads it back into a Data built after Host.reset. The second saves three names in turn and
 * checks what each of two backup buttons restores.
 */
using System;
using UnityEngine;
using Xunit;
using static Builders;

public class DataTests : GameTest
{
	[Fact]
	public void J02_ChangedBlocksAreSavedAndLoadedBackByAFreshData()
	{
		// The fill callback captures the form so the test can submit it with ActionSelected once
		// the first frame has run.
		GameCreationAction creation = null;
		startGame("creation", s => creation = creationForm(s, "Leo", 1));
		Data data = MySceneManager.getCurrent().data;
		creation.ActionSelected();
		(data["objects"].data as ObjectsData).winCoins += 40;
		data.save();

		// Host.reset empties the world, so the Data built next has no live object to copy from and
		// must read everything from what save wrote.
		Host.reset();
		Data fresh = new GameObject("data").AddComponent<Data>();
		BabyData baby = fresh["baby"].data as BabyData;
		Assert.Equal(new[] { "Leo", "Rossi", "Anna" }, new[] { baby.name, baby.lastName, baby.parentName });
		Assert.Equal(1, baby.color);
		Assert.True((fresh["game"].data as GameData).withAccount);
		Assert.False((fresh["game"].data as GameData).withTutorial);
		// The 40 coins were added to winCoins before saving, and the fresh Data is expected to
		// report them as unusedCoins.
		Assert.Equal(40, (fresh["objects"].data as ObjectsData).unusedCoins);
	}
}

public class BackupTests : GameTest
{
	[Fact]
	public void BackupActionLoadsABackupOnlyWhenItIsReady()
	{
		// Backup numbers are one-based: backups[0] has number 1 and backups[1] has number 2.
		BackupAction[] backups = new BackupAction[2];
		startGame("options", s =>
		{
			changeContinue change = s.AddComponent<changeContinue>();
			change.continueGame = new GameObject("continue");
			change.newGame = new GameObject("new");
			for (int i = 0; i < 2; i++)
			{
				backups[i] = new GameObject("backup" + (i + 1)).AddComponent<BackupAction>();
				backups[i].transform.parent = s.transform;
				backups[i].backupNumber = i + 1;
				backups[i].change = change;
			}
		});
		Data data = MySceneManager.getCurrent().data;
		BabyData baby = data["baby"].data as BabyData;
		foreach (string name in new[] { "First", "Second", "Third" })
		{
			baby.name = name;
			data.save();
			if (name == "First")
				(data["game"].data as GameData).lastBackup = DateTime.Now.AddDays(-2);
		}

		// SendMessage calls ActionSelected by name, the same way a tap would.
		backups[1].SendMessage("ActionSelected");
		Assert.Equal("Third", (data["baby"].data as BabyData).name);
		backups[0].SendMessage("ActionSelected");
		Assert.Equal("First", (data["baby"].data as BabyData).name);
	}
}
