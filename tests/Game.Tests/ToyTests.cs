using UnityEngine;
using Xunit;
using static Builders;

// The room's toys: a games bar of a pacifier and a rattle with the game slot they are dropped on.
public class ToyTests : MiniGameTest
{
	ObjectViewer games;
	SlotPositioningGames gameSlot;
	Objective cryPacifier, cryRattle;

	void toys(GameObject s)
	{
		ObjectiveManager manager = objectiveManager(s);
		cryPacifier = objective<ObjectiveSimple>(manager, "cryPacifier");
		cryRattle = objective<ObjectiveSimple>(manager, "cryRattle");
		games = objectButton(child(s, "games bar").AddComponent<BarDragInfo>(), "games", new Rect(14, 200, 100, 100), InputHighlighterButton.DraggingType.SlotAccessories);
		ReorderableListBoxCollider list = room.gamesObjects = games.GetComponent<ReorderableListBoxCollider>();
		Host.prefab("pacifier", p => p.AddComponent<OggettoCiuccio>());
		Ciuccio pacifier = item(list, "pacifier").gameObject.AddComponent<Ciuccio>();
		pacifier.baby = room.transform;
		pacifier.reference = 3;
		pacifier.viewer = games;
		Sonaglio rattle = child(s, "rattle in hand").AddComponent<Sonaglio>();
		rattle.GetComponent<AudioSource>().clip = Host.audioClip("rattle", 0.5f);
		rattle.shakeMin = child(rattle.gameObject, "min").transform;
		rattle.shakeMax = child(rattle.gameObject, "max").transform;
		rattle.shakeNeutral = child(rattle.gameObject, "neutral").transform;
		rattle.sonaglio = child(rattle.gameObject, "model").transform;
		rattle.sonaglio.gameObject.SetActive(false);
		rattle.minimumStopCrying = rattle.maximumStopCrying = 1;
		rattle.maximumTime = 3;
		rattle.objective = cryRattle;
		item(list, "rattle").gameObject.AddComponent<SonaglioGame>().sonaglio = rattle;
		gameSlot = thing<SlotPositioningGames>(s, "game slot", Vector3.zero);
		gameSlot.viewer = games;
		gameSlot.gameObject.AddComponent<AreaActionDispatcher>();
	}

	void enter()
	{
		enterRoom(true, 12, toys, d =>
		{
			foreach (string toy in new[] { "pacifier", "rattle" })
				(d["objects"].data as ObjectsData).owned[toy] = 1;
		});
	}

	void give(string toy)
	{
		choose(games, toy);
		gameSlot.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Host.frame();
	}

	// The phone held for these frames, shaken (turned a little each frame) or still.
	static void hold(int frames, bool shaken)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.acceleration(new Vector3(shaken ? (i % 2) * 2 - 1 : 0, -1, 0));
			Host.frame();
		}
	}

	[Fact]
	public void J45_ThePacifierCalmsTheCryingBabyAndDoesItsObjective()
	{
		enter();
		Assert.True(baby.state.crying);
		give("pacifier");
		Assert.True(baby.state.pacifier);
		Assert.True(cryPacifier.done);
		Host.frames(30);
		Assert.False(baby.state.crying);
	}

	[Fact]
	public void J45_TheRattleCalmsTheCryingBabyOnlyWhenShaken()
	{
		enter();
		Host.acceleration(new Vector3(0, -1, 0));
		give("rattle");
		hold(30, false);
		Assert.True(baby.state.crying);
		Assert.False(cryRattle.done);
		hold(30, true);
		Assert.True(cryRattle.done);
		Host.frames(30);
		Assert.False(baby.state.crying);
	}
}
