/*
 * Tests the room, the nursery and a new game by driving whole scenes. Most classes enter the room
 * through RoomTest's enterRoom, with an extra builder for their area and edits to the saved Data.
 * They then act through taps, drags, swipes, key presses or messages and let frames pass. Each
 * test asserts the visible result, such as clips, textures, active objects or camera pose, or what
 * the Data saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

public class RoomTests : RoomTest
{
	[Fact]
	public void J20_TheRoomDressesItselfForTheBabyAndTheHour()
	{
		// Hour 12 is day and the baby is a boy, so the room expects day textures under boy, the
		// train on, the sun on and the lamp off.
		enterRoom(true, 12);
		Assert.Equal(new[] { "stanzetta/boy/day/wall", "stanzetta/boy/day/floor" }, new[] { wall.material.mainTexture.name, floor.material.mainTexture.name });
		Assert.True(boyToy.activeSelf && sun.gameObject.activeSelf && info.lighted);
		Assert.False(girlToy.activeSelf || lamp.gameObject.activeSelf);

		Host.reset();
		TurnLight light = null;
		// TurnLight is added by extra, so it exists before the room starts and is bound to this
		// room.
		enterRoom(false, 22, s => { light = s.AddComponent<TurnLight>(); light.child = room; });
		Assert.True(girlToy.activeSelf && sun.gameObject.activeSelf);
		// At 22 the sun object is still on and info is not lighted. act then turns the lamp on and
		// the sun off, and switches the walls to the light textures.
		Assert.False(boyToy.activeSelf || lamp.gameObject.activeSelf || info.lighted);
		light.act();
		Host.frame();
		Assert.Equal("stanzetta/girl/light/wall", wall.material.mainTexture.name);
		Assert.True(lamp.gameObject.activeSelf && info.lighted);
		Assert.False(sun.gameObject.activeSelf);

		Host.reset();
		babyPrefab();
		// babyPrefab runs again after the reset, before the nursery loads "baby".
		Transform[] places = enterNursery();
		// Empty cradles give null and are dropped, leaving the three babies.
		CharacterGenerateChild[] babies = places.Select(p => p.GetComponentInChildren<CharacterGenerateChild>()).Where(b => b != null).ToArray();
		Assert.Equal(3, babies.Length);
		// Skip(1) leaves out the first baby found. Exactly one of the others must be white and
		// made from data other than the current scene's saved baby.
		CharacterGenerateChild white = babies.Skip(1).Single(b => !b.babyData.black && b.babyData != data["baby"].data);
		Assert.Equal("skin/white", white.GetComponentInChildren<Character>().animationBaby.GetComponent<Renderer>().material.mainTexture.name);
	}
}

public class NewGameTests : GameTest
{
	[Fact]
	public void J21_ANewGameSavesTheBabyLoadsItsSceneAndTheBabyIsNamedByTyping()
	{
		LookAtTarg naming = null;
		// scenes registers both target scenes. It is run again after each reset because the loop
		// resets the host on every pass.
		System.Action scenes = () => Host.scene("stanzetta", () => scene("stanzetta", null));
		scenes += () => Host.scene("nursery", () => scene("nursery", s =>
		{
			naming = s.AddComponent<LookAtTarg>();
			naming.scene = s.GetComponent<SwapScene>();
			naming.stopLookingAt = child(s, "look").AddComponent<SmoothLookAt>();
			naming.rotate = child(s, "camera").AddComponent<SmoothRotate>();
			naming.stopLookingAt.target = naming.rotate.target = child(s, "baby").transform;
			// The camera at z -4 turns toward a baby at x 3 over 0.5 s. Its facing direction
			// becomes (3, 0, 4) / 5, so forward.x is 0.6, as the last assertion checks.
			naming.rotate.transform.position = new Vector3(0, 0, -4);
			naming.rotate.target.position = new Vector3(3, 0, 0);
			naming.rotate.duration = 0.5f;
			naming.wait = s.AddComponent<SequenceWait>();
			naming.text = child(s, "name").AddComponent<TextMesh>();
			naming.button = button(s, "name button", new Rect(0, 0, 100, 100));
			// Names are cut to 6 characters, so "Giovanni" becomes "Giovan".
			naming.charMax = 6;
			s.AddComponent<AreaActionDispatcher>();
		}));
		// Tutorial 1 loads stanzetta and tutorial 0 loads the nursery, with withTutorial true only
		// for 0. The 0 pass runs last, so the nursery with naming stays loaded for the rest of the
		// test.
		foreach (int tutorial in new[] { 1, 0 })
		{
			Host.reset();
			scenes();
			GameCreationAction creation = null;
			startGame("creation", s => creation = creationForm(s, "Leo", tutorial));
			creation.SendMessage("ActionSelected");
			Host.frames(60);
			Assert.Equal(tutorial == 0 ? "nursery" : "stanzetta", MySceneManager.getCurrent().sceneName);
			// A new Data reads back what the creation saved.
			Data saved = new GameObject("saved").AddComponent<Data>();
			Assert.Equal("Leo", (saved["baby"].data as BabyData).name);
			Assert.True((saved["game"].data as GameData).withAccount);
			Assert.Equal(tutorial == 0, (saved["game"].data as GameData).withTutorial);
		}

		// A Use on the scene starts the naming. An empty entry does not end the wait; the name
		// typed next does, and it is saved at once.
		naming.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frame();
		Host.type("");
		Host.frames(2);
		Assert.False(naming.wait.terminated);
		Host.type("Giovanni");
		Host.frames(3);
		Assert.Equal("Giovan", naming.text.text);
		Assert.Equal("Giovan", (MySceneManager.getCurrent().data["baby"].data as BabyData).name);
		Assert.True(naming.wait.terminated);
		Host.frames(15);
		// The check uses 3 decimals of tolerance after the 0.5 s turn.
		Assert.Equal(0.6f, naming.rotate.transform.forward.x, 3);
	}
}

public class BabyTests : RoomTest
{
	/// <summary>
	/// Returns the name of the first enabled state on layer 0 of the body, or null when none is
	/// enabled.
	/// </summary>
	string playing { get { foreach (AnimationState s in body) if (s.enabled && s.layer == 0) return s.name; return null; } }

	[Fact]
	public void J22_TheBabyPlaysItsClipsInTurnAndLooksAsItsDataSays()
	{
		// The saved look is colour 2, eyes 3, hair 4 and one deformation of 0.3. The assertions
		// below map these to skin/black, eyes/4, hair/boy4 and belly 0.3.
		enterRoom(true, 12, saved: d =>
		{
			BabyData b = d["baby"].data as BabyData;
			b.color = 2;
			b.eyeNumber = 3;
			b.hairNumber = 4;
			b.deformations = new[] { 0.3f };
		});
		// At noon the baby starts crying. stopCry moves it on, and with no growth manager the
		// growth choice falls to its idle list.
		Assert.Equal("cry", playing);
		baby.stopCry();
		Host.frames(2);
		string first = playing;
		Assert.StartsWith("idle", first);
		// After 31 frames the idle list has moved to its other clip.
		Host.frames(31);
		Assert.StartsWith("idle", playing);
		Assert.NotEqual(first, playing);

		Assert.Equal("skin/black", body.GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("eyes/4", child.GetComponent<CharacterGenerateChild>().eyeRenderers[0].material.mainTexture.name);
		Assert.Equal("hair/boy4", child.GetComponent<CharacterGenerateChild>().hairModel.find("hair").GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal(0.3f, child.getDeform("belly"));
	}

	[Fact]
	public void J22_TheBabyKnowsHowFarADeltaClipCarriesIt()
	{
		enterRoom(true, 12, s =>
		{
			// room.child is the prefab itself, so extra edits the baby prefab before the room's
			// baby is made.
			Character character = room.child.GetComponent<Character>();
			character.deltaAnimations = new[] { "walk" };
			character.deltaAnimationReference = character.animationBaby.transform.Find("hips");
		});
		// 0.5 is the hips' z at the end of walk, set by the curve in babyPrefab.
		Assert.Equal(0.5f, child.getDeltaTransform("walk").position.z, 3);
	}

	[Fact]
	public void J22_AClipPlayedTwiceInARowSwitchesToItsDuplicateOnEveryModel()
	{
		enterRoom(true, 12, s =>
		{
			Character character = room.child.GetComponent<Character>();
			// With idle1 the only idle clip it plays twice in a row. idle1_duplicate is added to
			// both the body and the hair prefab, so any idle1 name the body plays also exists on
			// the hair instance.
			character.aliasAnimations = new[] { "idle1" };
			character.GetComponentInChildren<CharacterComplexAnimationList>(true).animationStrings = new[] { "idle1" };
			foreach (Animation model in new[] { character.animationBaby, Resources.Load<GameObject>("hair").GetComponent<Animation>() })
				model.AddClip(Host.animationClip("idle1_duplicate", 1f), "idle1_duplicate");
		});
		baby.stopCry();
		Host.frames(2);
		Animation hair = child.GetComponent<CharacterGenerateChild>().hairModel.instance;
		// Over three clip lengths the name stays idle1 or its duplicate, and the hair plays the
		// same state each time.
		for (int i = 0; i < 3; i++)
		{
			Assert.StartsWith("idle1", playing);
			Assert.True(hair[playing].enabled);
			Host.frames(31);
		}
	}
}

public class BabyStateTests : RoomTest
{
	string playing { get { foreach (AnimationState s in body) if (s.enabled && s.layer == 0) return s.name; return null; } }

	[Fact]
	public void J23_TheBabyCriesByDaySleepsAtNightAnswersATouchAndGrows()
	{
		// At 22 the baby is past stopDay, so the sleep choice wins and info reports sleeping too.
		enterRoom(true, 22);
		Assert.Equal("sleep", playing);
		Assert.True(baby.state.sleeping && info.sleeping);

		Host.reset();
		enterRoom(true, 12, s =>
		{
			// Only walks is moved to day 300, while crawls keeps its default day. Once crying
			// stops, crawl plays.
			room.growthManager = s.AddComponent<GrowthManager>();
			child(s, "crawls").AddComponent<GrowthEventSimple>().growthEvent.name = "crawls";
			GrowthEventSimple walks = child(s, "walks").AddComponent<GrowthEventSimple>();
			walks.growthEvent.name = "walks";
			walks.day = 300;
		});
		Assert.Equal("cry", playing);
		Assert.False(baby.state.sleeping);
		baby.stopCry();
		Host.frames(2);
		Assert.Equal("crawl", playing);

		// A tap on the body's screen point plays touched at once. 35 frames later crawl is back
		// and the touched count is 0 again.
		tap(Camera.main.WorldToScreenPoint(body.transform.position));
		Assert.Equal("touched", playing);
		Host.frames(35);
		Assert.Equal("crawl", playing);
		Assert.Equal(0, baby.state.touched);
	}

	[Fact]
	public void J23_AGrowthsClipThatPlaysOnceIsPlayedAgainWhileTheGrowthLoops()
	{
		enterRoom(true, 12, s =>
		{
			room.growthManager = s.AddComponent<GrowthManager>();
			child(s, "crawls").AddComponent<GrowthEventSimple>().growthEvent.name = "crawls";
			// The growth choice is found on the prefab, including inactive children.
			CharacterComplexAnimationGrowthEvent growth = room.child.GetComponentInChildren<CharacterComplexAnimationGrowthEvent>(true);
			growth.loop = true;
			// The growth loops but its crawl sequence does not. After 100 frames crawl still
			// plays, so the growth replays the one-shot clip.
			growth.animationList[0].loop = false;
		});
		baby.stopCry();
		Host.frames(2);
		Assert.Equal("crawl", playing);
		Host.frames(100);
		Assert.Equal("crawl", playing);
	}

	[Fact]
	public void J23_ANurseryBabyWithOneQuietClipPlaysItAgain()
	{
		// The prefab is edited before enterNursery, so every cradle's baby gets these settings.
		// CharacterBase is limited to Room, there is one quiet clip (idle2) and one active clip
		// (crawl), and both times are 0.5 s.
		babyPrefab();
		GameObject prefab = Resources.Load<GameObject>("baby");
		prefab.GetComponent<CharacterBase>().environment = Character.Environment.Room;
		CharacterNurseryMovements moves = prefab.GetComponent<CharacterNurseryMovements>();
		moves.quietAnimations = new[] { "idle2" };
		moves.activeAnimations = new[] { "crawl" };
		moves.minimumTime = moves.maximumTime = 0.5f;
		Transform[] cradles = enterNursery();
		Host.frames(60);
		// First picks a quiet baby and skips empty cradles, which give null.
		CharacterNurseryMovements quiet = cradles.Select(c => c.GetComponentInChildren<CharacterNurseryMovements>()).First(m => m != null && m.isQuiet);
		Assert.True(quiet.GetComponent<Character>().animationBaby["idle2"].enabled);
	}

	[Fact]
	public void J23_TheBabyWakesWhenTheDayComesAndSleepsAgainAtNight()
	{
		enterRoom(true, 22);
		Assert.True(baby.state.sleeping);
		// Writing baseFakeSeconds moves the clock while its speed stays 0. Over 400 frames the
		// baby wakes at 12 and sleeps again at 22.
		room.baseFakeSeconds = 12 * 3600;
		Host.frames(400, 1f);
		Assert.False(baby.state.sleeping);
		room.baseFakeSeconds = 22 * 3600;
		Host.frames(400, 1f);
		Assert.True(baby.state.sleeping);
	}
}

public class DressTests : RoomTest
{
	/// <summary>
	/// Gives the index of each worn dress, in the manager's order.
	/// </summary>
	string[] worn { get { return child.GetComponent<CharacterManageDresses>().dresses.Select(d => d.info.index).ToArray(); } }

	[Fact]
	public void J24_DressesReplaceTheOneOnTheirPartComeOffAndStayOnInTheNextRoom()
	{
		enterRoom(true, 12);
		CharacterManageDresses dresses = child.GetComponent<CharacterManageDresses>();
		foreach (string dress in new[] { "shirt", "pants", "tshirt" })
		{
			// Each dress is added straight from its catalogue entry, with one frame between them.
			Dress.addElement(catalogue[dress].GetComponent<ConnectedPrefab>(), room);
			Host.frame();
		}
		// tshirt replaces shirt on Trunk, so pants and tshirt remain. shirt's count falls back to
		// 0, tshirt's is 1, and the Upper renderer is hidden.
		Assert.Equal(new[] { "pants", "tshirt" }, worn);
		Assert.False(dresses.parts[(int)CharacterManageDresses.BodyPart.Upper].enabled);
		Assert.Equal(new[] { 0, 1 }, new[] { catalogue["shirt"].selectedObjects, catalogue["tshirt"].selectedObjects });

		// dresses[0] is pants. A Use on it takes it off and shows the Lower part again.
		dresses.dresses[0].GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(2);
		Assert.Equal(new[] { "tshirt" }, worn);
		Assert.True(dresses.parts[(int)CharacterManageDresses.BodyPart.Lower].enabled);

		Host.reset();
		// After the reset the new room dresses the baby from DressingData, which now holds only
		// tshirt.
		enterRoom(true, 12);
		Assert.Equal(new[] { "tshirt" }, worn);
		Assert.Equal(new[] { "tshirt" }, (data["dressed"].data as CharacterManageDresses.DressingData).dresses);
	}

	[Fact]
	public void J24_ACapOnTheHairsLayerHidesTheHair()
	{
		enterRoom(true, 12);
		Renderer hair = child.GetComponent<CharacterGenerateChild>().hairModel.find("hair").GetComponent<Renderer>();
		Assert.True(hair.enabled);
		Dress.addElement(catalogue["cap"].GetComponent<ConnectedPrefab>(), room);
		Host.frame();
		// The cap is on hair layer 0, so the hair instance's renderer turns off.
		Assert.False(hair.enabled);
	}
}

public class SlotTests : RoomTest
{
	SlotPositioning shelf, highShelf, floor;
	ObjectViewer toys;

	/// <summary>
	/// Builds a toy bar with one bear item, at most 2 placed, and a hand button. It adds three
	/// slots: two shelves for Scaffale and a floor for Pavimento. All slots share one owner
	/// collection that the room saves under "room".
	/// </summary>
	void slots(GameObject s)
	{
		Host.prefab("bear", b => b.AddComponent<BoxCollider>());
		BarDragInfo bar = child(s, "bar").AddComponent<BarDragInfo>();
		toys = objectButton(bar, "toys", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.SlotRoom, SlotObject.Property.Scaffale);
		room.homeObjects = toys.GetComponent<ReorderableListBoxCollider>();
		item(room.homeObjects, "bear").maximumObjects = 2;
		toys.gameObject.AddComponent<ObjectCollection>();
		ButtonInput handButton = button(bar.gameObject, "hand", new Rect(14, 200, 100, 100));
		handButton.gameObject.AddComponent<DragGesture>().area = handButton.GetComponent<DropAreaRect>();
		InputHighlighterButton hand = bar.transform.Find("hand").gameObject.AddComponent<InputHighlighterButton>();
		hand.type = InputHighlighterButton.DraggingType.Use;
		hand.bar = bar;
		GameObject areas = child(s, "slots");
		bar.dropArea = areas.AddComponent<DropAreaCollection>();
		areas.AddComponent<ObjectOwnerCollection>().collection = toys.GetComponent<ObjectCollection>();
		room.objectOwnerCollections = new[] { areas.GetComponent<ObjectOwnerCollection>() };
		room.objectDataStrings = new[] { "room" };
		shelf = slot(areas, "shelf", new Vector3(-2, 1.5f, 0), toys, SlotObject.Property.Scaffale);
		highShelf = slot(areas, "high shelf", new Vector3(2, 1.5f, 0), toys, SlotObject.Property.Scaffale);
		floor = slot(areas, "floor", new Vector3(2, -2, 0), toys, SlotObject.Property.Pavimento);
		child(s, "remove sound").AddComponent<AudioSource>().tag = "removeSound";
	}

	/// <summary>
	/// Drags from a screen point to the main camera's screen point of a transform.
	/// </summary>
	static void drag(Vector2 from, Transform to) { Builders.drag(from, Camera.main.WorldToScreenPoint(to.position)); }

	/// <summary>
	/// Gives the name of the first child of the slot other than its hand area, or null when the
	/// slot holds nothing.
	/// </summary>
	static string held(SlotPositioning slot) { return slot.transform.Cast<Transform>().Where(t => t.name != "hand area").Select(t => t.name).FirstOrDefault(); }

	[Fact]
	public void J25_ObjectsDraggedOntoSlotsStayThereUntilTheHandTakesThem()
	{
		// The save owns 2 bears.
		enterRoom(true, 12, slots, d => (d["objects"].data as ObjectsData).owned["bear"] = 2);
		// The bear has not been chosen in the viewer yet, so this first drag places nothing.
		drag(new Vector2(64, 450), shelf.transform);
		Assert.Null(held(shelf));
		choose(toys, "bear");
		drag(new Vector2(64, 450), shelf.transform);
		Assert.Equal("bear(Clone)", held(shelf));
		Assert.Equal(1, catalogue["bear"].selectedObjects);
		choose(toys, "bear");
		// The floor takes only Pavimento, so the bear stays out. The next drag, still with the
		// bear chosen, puts it on the high shelf.
		drag(new Vector2(64, 450), floor.transform);
		Assert.Null(held(floor));
		drag(new Vector2(64, 450), highShelf.transform);
		Assert.Equal("bear(Clone)", held(highShelf));

		// The hand, dragged from (64, 250), takes the shelf's bear back, and the selected count
		// returns to 1.
		drag(new Vector2(64, 250), shelf.transform);
		Assert.Null(held(shelf));
		Assert.Equal(1, catalogue["bear"].selectedObjects);

		// Entering again rebuilds the room from its save, where only the high shelf holds a bear.
		enterRoom(true, 12, slots);
		Assert.Null(held(shelf));
		Assert.Equal("bear(Clone)", held(highShelf));
	}
}

// Writes the choice an object viewer sends when it closes.
public class ChoiceLog : MonoBehaviour
{
	/// <summary>
	/// Logs "chosen " plus the collider's name, which ViewerTests look for in lines().
	/// </summary>
	void objectSelectedExtra(BoxCollider chosen) { Debug.Log("chosen " + chosen.name); }
}

public class ViewerTests : RoomTest
{
	ObjectViewer toys;

	/// <summary>
	/// Adds three toys, ball, car and doll, in that order, with doll in the Library category. The
	/// chooser receives the viewer's choice through ChoiceLog. The books tab at (600, 600, 100,
	/// 100) jumps the viewer to Library items.
	/// </summary>
	void bar(GameObject s)
	{
		BarDragInfo bar = child(s, "bar").AddComponent<BarDragInfo>();
		toys = objectButton(bar, "toys", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.SlotRoom, SlotObject.Property.Scaffale);
		room.gamesObjects = toys.GetComponent<ReorderableListBoxCollider>();
		foreach (string toy in new[] { "ball", "car", "doll" }) item(room.gamesObjects, toy);
		catalogue["doll"].swipeCathegory = SwipeAction.Cathegory.Library;
		toys.extraReceivers = new[] { child(s, "chooser") };
		toys.extraReceivers[0].AddComponent<ChoiceLog>();
		GameObject tab = child(s, "books tab");
		tab.AddComponent<MeshRenderer>();
		SwipeAction books = tab.AddComponent<SwipeAction>();
		books.viewer = toys;
		books.cathegory = SwipeAction.Cathegory.Library;
		tab.AddComponent<SimpleButton>();
		tab.AddComponent<TouchGesture>().area = tab.AddComponent<DropAreaRect>();
		tab.GetComponent<DropAreaRect>().rect = new Rect(600, 600, 100, 100);
		tab.GetComponent<InputObject>().priority = 5;
	}

	/// <summary>
	/// Moves in three equal steps; from 900 to 300 they are 700, 500 and 300.
	/// </summary>
	static void swipe(float fromX, float toX)
	{
		Host.touch(0, TouchPhase.Began, new Vector2(fromX, 300));
		Host.frame();
		for (int i = 1; i <= 3; i++)
		{
			Host.touch(0, TouchPhase.Moved, new Vector2(fromX + (toX - fromX) * i / 3, 300));
			Host.frame();
		}
		Host.touch(0, TouchPhase.Ended, new Vector2(toX, 300));
		Host.frames(45);
	}

	/// <summary>
	/// Gives the name of the item the viewer has in the centre.
	/// </summary>
	string central { get { return toys.objectsToExpand.list[toys.centralObject].name; } }

	// A GUI arrow near the top right corner: one that fades in by itself, or one that the viewer turns off while open.
	static PushableGUI arrow(GameObject s, bool selfSufficient)
	{
		PushableGUI arrow = child(s, "arrow").AddComponent<PushableGUI>();
		arrow.transform.position = new Vector3(0.8f, 0.8f, 0);
		arrow.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		arrow.selfSufficient = selfSufficient;
		// Its one enableWithObject behaviour starts off, and J26 expects it on once the fade ends.
		arrow.enableWithObject = new MonoBehaviour[] { arrow.gameObject.AddComponent<ChoiceLog>() };
		arrow.enableWithObject[0].enabled = false;
		arrow.enableWithObjectFast = new MonoBehaviour[0];
		arrow.GetComponent<DragGesture>().area = arrow.GetComponent<DropAreaRect>();
		return arrow;
	}

	static void owned(Data d) { foreach (string toy in new[] { "ball", "car", "doll" }) (d["objects"].data as ObjectsData).owned[toy] = 1; }

	[Fact]
	public void J26_TheViewerOpensOnItsItemsSwipesJumpsAndClosesWithTheChoice()
	{
		// A swipe while the viewer is closed leaves it closed and on ball.
		enterRoom(true, 12, bar, owned);
		swipe(900, 300);
		Assert.Equal("ball", central);
		Assert.False(toys.expanded);

		tap(new Vector2(64, 450));
		Host.frames(20);
		Assert.True(toys.expanded);
		// One left swipe moves from ball to doll and one right swipe moves back, so the ends of
		// the three items are one swipe apart.
		swipe(900, 300);
		Assert.Equal("doll", central);
		swipe(300, 900);
		Assert.Equal("ball", central);
		// The books tab at (650, 650) jumps to doll, the Library item.
		tap(new Vector2(650, 650));
		Host.frames(20);
		Assert.Equal("doll", central);
		// The closing tap sends doll to the chooser, which logs it.
		tap(new Vector2(300, 600));
		Host.frames(20);
		Assert.False(toys.expanded);
		Assert.Contains("chosen doll", lines());

		tap(new Vector2(64, 450));
		Host.frames(20);
		// Escape pressed and released also closes the open viewer.
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Host.key(KeyCode.Escape, false);
		Host.frames(20);
		Assert.False(toys.expanded);
	}

	[Fact]
	public void J26_AGUIThatFollowsTheViewerIsOffWhileItIsOpen()
	{
		PushableGUI gui = null;
		// sendEnabling holds an arrow that is not self-sufficient. It is off while the viewer is
		// open and on again after back().
		enterRoom(true, 12, s => { bar(s); toys.sendEnabling = new[] { gui = arrow(s, false) }; }, owned);
		tap(new Vector2(64, 450));
		Host.frames(20);
		Assert.False(gui.enabled);
		back();
		Host.frames(20);
		Assert.True(gui.enabled);
	}

	[Fact]
	public void J26_ADragOnAGUIWhileItFadesInLetsItFinish()
	{
		PushableGUI gui = null;
		// The arrow fades in over 2 s. A drag on it during the fade still lets it reach alpha 1
		// and turn its behaviour on.
		enterRoom(true, 12, s => { gui = arrow(s, true); gui.showTime = 2; }, owned);
		Vector2 at = new Vector2(0.8f * Screen.width, 0.8f * Screen.height);
		drag(at, at + new Vector2(40, 0));
		Host.frames(60);
		Assert.Equal(1f, gui.alpha);
		Assert.True(gui.enableWithObject[0].enabled);
	}

	[Fact]
	public void J26_AfterASwipeTheNextOneMovesEachNeighbourFromItsOwnSide()
	{
		enterRoom(true, 12, bar, owned);
		tap(new Vector2(64, 450));
		Host.frames(20);
		swipe(900, 300);
		// After the first swipe the car's clone is right of the ball's.
		Transform car = GameObject.Find("car(Clone)").transform, ball = GameObject.Find("ball(Clone)").transform;
		Assert.True(car.position.x > ball.position.x);
		float x = car.position.x;
		// A right-going drag from 300 to 900 moves the car further right within 4 frames.
		Host.touch(0, TouchPhase.Began, new Vector2(300, 300));
		Host.frame();
		for (int i = 1; i <= 3; i++)
		{
			Host.touch(0, TouchPhase.Moved, new Vector2(300 + 200 * i, 300));
			Host.frame();
		}
		Host.touch(0, TouchPhase.Ended, new Vector2(900, 300));
		Host.frames(4);
		Assert.True(car.position.x > x);
	}
}

public class GiftTests : RoomTest
{
	GameObject[] markers;

	void gifts(GameObject s)
	{
		// Adds three games as gift candidates. At 100 points there is 1 gift, at 500 there are 2,
		// and each threshold has a marker.
		foreach (string toy in new[] { "kite", "drum", "horse" }) item(room.gamesObjects, toy);
		room.giftPoints = new[] { 100, 500 };
		room.giftAdded = new[] { 1, 2 };
		room.giftMarkers = markers = new[] { child(s, "marker 1"), child(s, "marker 2") };
		GiftAction gift = room.giftAction;
		gift.gift = gift.gameObject.AddComponent<Animation>();
		gift.gift.clip = Host.animationClip("open", 0.5f);
		gift.place = child(s, "gift place").transform;
		gift.input = child(s, "gift viewer").AddComponent<ObjectViewerInput>();
	}

	[Fact]
	public void J27_ParentPointsGiveGiftsAndOpeningTheBoxOwnsTheFirst()
	{
		enterRoom(true, 12, gifts);
		ObjectsData objects = data["objects"].data as ObjectsData;
		Assert.Empty(room.giftList);
		// With no points there are no gifts, and opening the box owns nothing.
		room.giftAction.SendMessage("secondaryExpansionObject", true);
		Host.frames(20);
		Assert.DoesNotContain(catalogue.Values, i => i.owned);

		BabyStatusData status = data["babyStatus"].data as BabyStatusData;
		// 600 points pass both thresholds, so 1 + 2 = 3 gifts. Both markers show, and the gift
		// indexes are saved in ObjectsData in the same order.
		status.parentPoints = 600;
		status.change();
		Host.frames(3);
		Assert.Equal(3, room.giftList.Count);
		Assert.True(markers[0].activeSelf && markers[1].activeSelf && info.gifts);
		Assert.Equal(room.giftList.Select(g => g.index), objects.gifts);

		// Opening the box owns the first gift and removes it from both the list and the save,
		// leaving 2.
		ObjectViewerInfo first = room.giftList[0];
		room.giftAction.SendMessage("secondaryExpansionObject", true);
		Host.frames(20);
		Assert.True(first.owned);
		Assert.Equal(2, room.giftList.Count);
		Assert.Equal(2, objects.gifts.Count);
		Assert.DoesNotContain(first.index, objects.gifts);
	}

	[Fact]
	public void J27_OtherObjectsAreGivenAsGiftsToo()
	{
		// With the games list cleared, blanket from the other list is among the gifts.
		enterRoom(true, 12, s => { gifts(s); room.gamesObjects.list.Clear(); item(room.otherObjects, "blanket"); });
		BabyStatusData status = data["babyStatus"].data as BabyStatusData;
		status.parentPoints = 600;
		status.change();
		Host.frames(3);
		Assert.Contains("blanket", room.giftList.Select(g => g.index));
	}
}

public class QuiltTests : RoomTest
{
	QuiltState quilt { get { return room.quiltState; } }
	RoomData roomData { get { return data["room"].data as RoomData; } }

	/// <summary>
	/// Builds a quilt viewer with one item, stars, whose QuiltChanger holds quiltNumber 3 for the
	/// quilt's manager. It also adds a bed slot for the room that takes drops from that viewer.
	/// </summary>
	void changer(GameObject s)
	{
		ObjectViewer quilts = objectButton(child(s, "bar").AddComponent<BarDragInfo>(), "quilts", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.SlotRoom);
		ObjectViewerInfo stars = item(quilts.GetComponent<ReorderableListBoxCollider>(), "stars");
		stars.quiltNumber = 3;
		stars.gameObject.AddComponent<QuiltChanger>().quiltManager = quilt.GetComponent<QuiltManager>();
		SlotPositioningGames bed = child(s, "bed").AddComponent<SlotPositioningGames>();
		bed.viewer = quilts;
		bed.forRoom = true;
		bed.gameObject.AddComponent<AreaActionDispatcher>();
	}

	/// <summary>
	/// Drags from the quilt's screen point shifted up by fromY to toY in four equal steps, then
	/// lets 40 frames pass; drag(0, 100) goes through 25, 50, 75 and 100.
	/// </summary>
	void drag(float fromY, float toY)
	{
		Vector2 from = Camera.main.WorldToScreenPoint(quilt.transform.position);
		Host.touch(0, TouchPhase.Began, from + Vector2.up * fromY);
		Host.frame();
		for (int i = 1; i <= 4; i++)
		{
			Host.touch(0, TouchPhase.Moved, from + Vector2.up * (fromY + (toY - fromY) * i / 4));
			Host.frame();
		}
		Host.touch(0, TouchPhase.Ended, from + Vector2.up * toY);
		Host.frames(40);
	}

	[Fact]
	public void J28_AQuiltLetGoMostOfTheWayUpSpreads()
	{
		enterRoom(false, 12, changer);
		drag(0, 100);
		Assert.True(roomData.quiltExpanded);
	}

	[Fact]
	public void J28_TheQuiltSpreadsOnADragUpAndComesBackOnlyWhileTheBabySleeps()
	{
		enterRoom(false, 12, changer);
		// The quilt starts with texture quilts/1.
		Assert.Equal("quilts/1", quilt.GetComponent<Renderer>().material.mainTexture.name);
		// 15 px up is too short to spread the quilt, while 130 px spreads it.
		drag(0, 15);
		Assert.False(roomData.quiltExpanded);
		drag(0, 130);
		Assert.True(roomData.quiltExpanded);

		Host.reset();
		enterRoom(false, 12, changer);
		// At noon, with the baby awake, a 125 px drag down leaves the quilt spread.
		drag(0, -125);
		Assert.True(roomData.quiltExpanded);

		Host.reset();
		enterRoom(false, 22, changer);
		// At 22 the baby sleeps. After 30 frames the same drag down brings the quilt back.
		Assert.True(baby.state.sleeping);
		Host.frames(30);
		drag(0, -125);
		Assert.False(roomData.quiltExpanded);

		// A SlotRoom drop on the bed applies stars at once, giving quilts/3, and the number is
		// saved for the next room.
		room.transform.parent.Find("bed").GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotRoom);
		Assert.Equal("quilts/3", quilt.GetComponent<Renderer>().material.mainTexture.name);
		Host.frame();
		Host.reset();
		enterRoom(false, 12);
		Assert.Equal(3, roomData.quiltNumber);
	}
}

public class CameraTests : RoomTest
{
	CameraRotation rotation;
	ButtonInput rotate;

	/// <summary>
	/// Builds a camera rotation with drag power 0.1, limits of ±20, a natural zoom of 60 and a baby
	/// zoom of 30, switched by the rotate button. It adds a baby view that takes Observe drops, and
	/// an Observe icon that orbits the main camera around the room.
	/// </summary>
	void camera(GameObject s)
	{
		Camera main = mainCamera;
		rotation = cameraRotation();
		rotation.horizontalDragPower = rotation.verticalDragPower = 0.1f;
		rotation.minHorizontal = rotation.minVertical = -20;
		rotation.maxHorizontal = rotation.maxVertical = 20;
		rotation.naturalZoom = 60;
		rotation.babyZoom = 30;
		rotation.baby = room.transform;
		BarDragInfo bar = child(s, "bar").AddComponent<BarDragInfo>();
		rotate = button(bar.gameObject, "rotate", new Rect(14, 400, 100, 100));
		rotate.gameObject.AddComponent<DragGesture>().area = rotate.GetComponent<DropAreaRect>();
		InputHighlighterButton highlighter = rotate.gameObject.AddComponent<InputHighlighterButton>();
		highlighter.type = InputHighlighterButton.DraggingType.Observe;
		highlighter.bar = bar;
		ButtonRotation buttonRotation = rotate.gameObject.AddComponent<ButtonRotation>();
		buttonRotation.cameraRotation = rotation;
		buttonRotation.input = rotate;
		rotation.buttonRotation = buttonRotation;
		bar.dropArea = child(s, "areas").AddComponent<DropAreaCollection>();
		GameObject babyView = child(bar.dropArea.gameObject, "baby view");
		babyView.AddComponent<SphereCollider>();
		babyView.AddComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.Observe };
		babyView.AddComponent<ButtonRotationDrag>().rotation = buttonRotation;
		babyView.AddComponent<AreaActionDispatcher>();

		DraggableIcon draggable = icon(iconColumn(s), "observe icon", 0.5f);
		draggable.dropArea = babyView.GetComponent<DropArea>();
		observe = draggable.gameObject.AddComponent<Observe>();
		observe.inputCamera = main;
		observe.center = room.transform;
		observe.radius = 2;
		observe.rotate = main.transform;
		observe.powerPinch = 1;
		observe.minPhi = -90;
		observe.maxPhi = 90;
		observe.minTheta = -80;
		observe.maxTheta = 80;
	}
	/// <summary>
	/// Set by camera and changed by the tests that tighten its limits.
	/// </summary>
	Observe observe;

	// A hint shown while the camera is turned by a drop on the baby, not by the button.
	GameObject hint(GameObject s)
	{
		GameObject hint = child(s, "drop hint");
		ButtonRotationAccepter byDrop = rotate.gameObject.AddComponent<ButtonRotationAccepter>();
		byDrop.acceptingDrags = ButtonRotationAccepter.Value.Actived;
		hint.AddComponent<GUISync>().behaviours = new MonoBehaviour[] { hint.AddComponent<SequenceWait>() };
		hint.AddComponent<GUIState>().accepters = new MonoBehaviour[] { byDrop };
		return hint;
	}

	[Fact]
	public void J29_ADropOnTheBabyShowsTheDropHint()
	{
		GameObject shown = null;
		enterRoom(true, 12, s => { camera(s); shown = hint(s); });
		// The hint's SequenceWait is off until the rotate button's icon is dropped on the baby.
		Assert.False(shown.GetComponent<SequenceWait>().enabled);
		drag(new Vector2(64, 450), Camera.main.WorldToScreenPoint(room.transform.position));
		Host.frames(40);
		Assert.True(shown.GetComponent<SequenceWait>().enabled);
	}

	[Fact]
	public void J29_TheRotateButtonTurnsTheCameraWithinItsLimitsBackResetsItAndADropOnTheBabyZooms()
	{
		enterRoom(true, 12, camera);
		Transform cam = rotation.transform;
		// Before the button is on, a drag leaves the camera unturned.
		drag(new Vector2(400, 550), new Vector2(900, 550));
		Assert.Equal(Quaternion.identity, cam.localRotation);

		tap(new Vector2(64, 450));
		Assert.True(rotation.enabled && info.cameraActived);
		// Once the button is on, the same 500 px drag is held at the -20 limit, which
		// eulerAngles.y reads as 340.
		drag(new Vector2(400, 550), new Vector2(900, 550));
		Assert.Equal(340f, cam.localRotation.eulerAngles.y, 2);

		// Escape resets the rotation, marks the camera reset and turns it off.
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Host.key(KeyCode.Escape, false);
		Host.frames(40);
		Assert.Equal(Quaternion.identity, cam.localRotation);
		Assert.True(info.cameraReseted);
		Assert.False(info.cameraActived);

		// A drop on the baby sets the field of view to the baby zoom of 30 and faces the camera
		// straight forward.
		drag(new Vector2(64, 450), Camera.main.WorldToScreenPoint(room.transform.position));
		Host.frames(40);
		Assert.Equal(30f, Camera.main.fieldOfView);
		Assert.Equal(Vector3.forward, cam.forward);

		Host.reset();
		enterRoom(true, 12, camera);
		// The swipe on the icon column at x 60 comes before dropping the observe icon on the baby
		// from (64, 360).
		swipe(new Vector2(60, 500), new Vector2(60, 470));
		drag(new Vector2(64, 360), Camera.main.WorldToScreenPoint(room.transform.position));
		drag(new Vector2(640, 550), new Vector2(900, 550));
		Vector3 turned = Camera.main.transform.position;
		// A finger drag then moves the camera more than 1 unit from its start while its distance
		// from the origin stays 5.
		Assert.True(Vector3.Distance(turned, new Vector3(0, 0, -5)) > 1);
		Assert.Equal(5f, turned.magnitude, 1);
	}

	[Fact]
	public void J29_AReversedLookAtTurnsItsBackToItsTarget()
	{
		LookAt look = null;
		Host.build(() =>
		{
			look = new GameObject("sign").AddComponent<LookAt>();
			look.lookAt = new GameObject("viewer").transform;
			look.lookAt.position = new Vector3(0, 0, 5);
			look.reverse = true;
		});
		Host.frame();
		// With reverse set, the sign faces away from a viewer at z 5, so forward.z is -1.
		Assert.Equal(-1f, look.transform.forward.z, 3);
	}

	[Fact]
	public void J29_AFingerTurnsTheViewAroundTheBabyNoFurtherThanItsSideLimit()
	{
		enterRoom(true, 12, s => { camera(s); observe.minTheta = -30; observe.maxTheta = 30; });
		swipe(new Vector2(60, 500), new Vector2(60, 470));
		drag(new Vector2(64, 360), Camera.main.WorldToScreenPoint(room.transform.position));
		drag(new Vector2(640, 360), new Vector2(800, 360));
		Vector3 turned = Camera.main.transform.position;
		// With theta limited to ±30, the camera's angle around the y axis, atan2(x, -z), stops at
		// 30 degrees.
		Assert.Equal(30f, Mathf.Abs(Mathf.Atan2(turned.x, -turned.z) * Mathf.Rad2Deg), 1);
	}
}
