/*
 * Tests the room's toys. Each test enters the room as a crying baby owning the toys, then acts on
 * them. It chooses an item on a bar and dispatches a drop on a slot, taps, drags, or feeds
 * simulated accelerometer readings. It then checks the baby's state, the objectives and the audio.
 * toys builds the games bar with pacifier, rattle and duck, and the home bar with the music box.
 * It also sets up two shelf places for the home bar and two bath places for the games bar, and
 * registers the prefabs that get dropped. crib builds the bear and mobile on their own.
 */
using UnityEngine;
using Xunit;
using static Builders;

// The room's toys: a games bar (pacifier, rattle, ducks) with the game slot they are dropped on and the bath's two
// places, a home bar with the music box and the shelves, and the crib's bear and mobile.
public class ToyTests : MiniGameTest
{
	ObjectViewer games;
	Objective cryPacifier, cryRattle, cryHouse, ducks;
	ObjectViewer home;
	SlotPositioning[] shelves = new SlotPositioning[2], bath = new SlotPositioning[2];

	void toys(GameObject s)
	{
		ObjectiveManager manager = objectiveManager(s);
		cryPacifier = objective<ObjectiveSimple>(manager, "cryPacifier");
		cryRattle = objective<ObjectiveSimple>(manager, "cryRattle");
		games = gamesBar(s);
		ReorderableListBoxCollider list = room.gamesObjects = games.GetComponent<ReorderableListBoxCollider>();
		// The pacifier prefab carries an OggettoCiuccio, while the bar item of the same name gets
		// the Ciuccio that acts on the baby.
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
		// The shake limits lie one unit to the left and right of the rattle, around its neutral
		// point.
		rattle.shakeMin.localPosition = Vector3.left;
		rattle.shakeMax.localPosition = Vector3.right;
		rattle.sonaglio = child(rattle.gameObject, "model").transform;
		// The rattle model starts hidden, before the rattle is given.
		rattle.sonaglio.gameObject.SetActive(false);
		// Both stop-crying limits are 1 and the maximum time is 3.
		rattle.minimumStopCrying = rattle.maximumStopCrying = 1;
		rattle.maximumTime = 3;
		rattle.objective = cryRattle;
		item(list, "rattle").gameObject.AddComponent<SonaglioGame>().sonaglio = rattle;
		cryHouse = objective<ObjectiveSimple>(manager, "cryHouse");
		ducks = objective<ObjectiveSimple>(manager, "ducks");
		mainCamera.gameObject.AddComponent<BackgroundAudio>().wait = 1000;
		Host.prefab("duck", d =>
		{
			d.AddComponent<Paperella>();
			d.AddComponent<AudioSource>().clip = Host.audioClip("quack", 0.5f);
			d.AddComponent<BoxCollider>();
			d.AddComponent<TouchGesture>().area = d.AddComponent<DropAreaCollider>();
		});
		Paperelle duck = item(list, "duck").gameObject.AddComponent<Paperelle>();
		// The duck's viewer allows 3 ducks while the bath has 2 places, which the music box test
		// relies on.
		duck.GetComponent<ObjectViewerInfo>().maximumObjects = 3;
		duck.objective = ducks;
		// The home bar button sits at rect (14, 400, 100, 100), and its items are dragged as
		// SlotRoom into Scaffale slots.
		home = objectButton(child(s, "home bar").AddComponent<BarDragInfo>(), "home", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.SlotRoom, SlotObject.Property.Scaffale);
		room.homeObjects = home.GetComponent<ReorderableListBoxCollider>();
		Host.prefab("music box", m =>
		{
			m.AddComponent<CarillonAnimator>().target = child(m, "dancer").transform;
			m.GetComponent<CarillonAnimator>().preTime = 0.1f;
			m.GetComponent<CarillonAnimator>().postTime = 1;
			m.GetComponent<CarillonAnimator>().duration = 1;
			m.GetComponent<CarillonAnimator>().acceleration = 30;
			m.AddComponent<AudioSource>().clip = Host.audioClip("lullaby", 1);
			m.AddComponent<BoxCollider>();
			m.AddComponent<TouchGesture>().area = m.AddComponent<DropAreaCollider>();
		});
		item(room.homeObjects, "music box");
		GameObject places = child(s, "places");
		places.AddComponent<ObjectOwnerCollection>().collection = home.gameObject.AddComponent<ObjectCollection>();
		for (int i = 0; i < 2; i++)
		{
			// Shelves sit at x -2 and 2 at height 1.5 and take Scaffale items from the home bar.
			// Bath places sit at x -1 and 1 at height -2 and take Pavimento items from the games
			// bar.
			shelves[i] = slot(places, "shelf " + i, new Vector3(-2 + 4 * i, 1.5f, 0), home, SlotObject.Property.Scaffale);
			bath[i] = slot(places, "bath " + i, new Vector3(-1 + 2 * i, -2, 0), games, SlotObject.Property.Pavimento);
		}
		duck.slots = bath;
		// The remove sound is only reachable through its tag.
		child(s, "remove sound").AddComponent<AudioSource>().tag = "removeSound";
	}

	void enter()
	{
		enterRoom(true, 12, toys, d =>
		{
			// One of each toy is owned, except three ducks.
			foreach (string toy in new[] { "pacifier", "rattle", "duck", "music box" })
				(d["objects"].data as ObjectsData).owned[toy] = toy == "duck" ? 3 : 1;
		});
	}

	/// <summary>
	/// Chooses the toy on the games bar and drops it on the game slot as SlotAccessories, then runs
	/// a frame.
	/// </summary>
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
			// When shaken, x alternates each frame: i = 0 gives -1 and i = 1 gives 1, while y
			// stays -1. When still, x stays 0.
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
		// The baby is expected to stop crying within 30 frames of the pacifier.
		Host.frames(30);
		Assert.False(baby.state.crying);
	}

	[Fact]
	public void J45_TheRattleCalmsTheCryingBabyOnlyWhenShaken()
	{
		enter();
		// A still reading is set before the rattle is given, so it starts from rest.
		Host.acceleration(new Vector3(0, -1, 0));
		give("rattle");
		hold(30, false);
		Assert.True(baby.state.crying);
		Assert.False(cryRattle.done);
		// 30 shaken frames complete the rattle objective.
		hold(30, true);
		Assert.True(cryRattle.done);
		hold(20, false);
		// After 20 still frames the model is back at its local origin.
		Assert.Equal(Vector3.zero, Object.FindObjectOfType<Sonaglio>().sonaglio.localPosition);
		Host.frames(30);
		Assert.False(baby.state.crying);
	}

	[Fact]
	public void J45_TheMusicBoxPlaysOnATapAndTwoDucksFitTheBathNotAThird()
	{
		enter();
		choose(home, "music box");
		shelves[0].GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotRoom);
		// The dropped prefab shows up under the shelf with Unity's "(Clone)" suffix.
		Transform box = shelves[0].transform.Find("music box(Clone)");
		Quaternion still = box.Find("dancer").localRotation;
		tap(onScreen(box.position));
		Host.frames(20);
		Assert.True(cryHouse.done);
		Assert.True(box.GetComponent<AudioSource>().isPlaying);
		Assert.NotEqual(still, box.Find("dancer").localRotation);

		// Three ducks are given to two bath places. Each place gets one, and the third adds no
		// Paperella.
		for (int i = 0; i < 3; i++)
			give("duck");
		Assert.All(bath, b => Assert.NotNull(b.transform.Find("duck(Clone)")));
		Assert.Equal(2, Object.FindObjectsOfType<Paperella>().Length);
		// Tapping the duck in the second place makes it quack and completes the ducks objective.
		tap(onScreen(bath[1].transform.position));
		Assert.True(ducks.done);
		Assert.True(bath[1].GetComponentInChildren<AudioSource>().isPlaying);
	}

	[Fact]
	public void J45_TheRoomMusicComesBackTheMusicBoxsEndAfterTheBoxIsTakenAway()
	{
		enter();
		BackgroundAudio music = mainCamera.GetComponent<BackgroundAudio>();
		// The camera's music is tied to the room and given one 3-second day track.
		music.children = room;
		music.clips = new[] { child(music.gameObject, "day").AddComponent<AudioSource>() };
		music.clips[0].clip = Host.audioClip("day", 3);
		choose(home, "music box");
		shelves[0].GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotRoom);
		tap(onScreen(shelves[0].transform.Find("music box(Clone)").position));
		Host.frames(20);
		// A Use drop on the shelf's hand area takes the music box away.
		shelves[0].transform.Find("hand area").GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(15);
		// 15 frames after the box is taken the day track is still silent, and 30 frames later it
		// plays.
		Assert.False(music.clips[0].isPlaying);
		Host.frames(30);
		Assert.True(music.clips[0].isPlaying);
	}

	// The crib's toys: a bear whose handle pulled down sings, and a mobile swung by drags around it.
	void crib(GameObject s)
	{
		mainCamera.gameObject.AddComponent<BackgroundAudio>().wait = 1000;
		bear = thing<BoxCollider>(s, "bear", new Vector3(2, 1, 0)).gameObject;
		bear.AddComponent<AudioSource>().clip = Host.audioClip("song", 1);
		DragAnimation pull = bear.AddComponent<DragAnimation>();
		pull.positions = bear.AddComponent<BonePositionInformations>();
		// The handle can be pulled from its rest position down to one unit below it.
		pull.positions.positions = new[] { Vector3.zero, new Vector3(0, -1, 0) };
		pull.joint = child(bear, "handle").transform;
		pull.animationClip = Host.animationClip("pull", 1);
		// The pull clip moves the handle's local y linearly from 0 to -1 over 1 s.
		pull.animationClip.SetCurve("handle", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 0, 1, -1));
		bear.AddComponent<Animation>().AddClip(pull.animationClip, pull.animationClip.name);
		pull.inputCamera = mainCamera;
		bear.AddComponent<DragGesture>().area = bear.AddComponent<DropAreaCollider>();
		DragAnimatonSong song = bear.AddComponent<DragAnimatonSong>();
		// The song waits 0.1 s before it starts and after it ends.
		song.startWait = song.endWait = 0.1f;

		mobile = thing<Penzoloso>(s, "mobile", new Vector3(-2, 2, 0));
		mobile.autoMove = false;
		mobile.baseJoint = "pivot";
		mobile.seedGenerator = mobile.gameObject.AddComponent<SeedGenerator>();
		child(child(mobile.gameObject, "arm"), "pivot");
		PenzolosoInput swing = mobile.gameObject.AddComponent<PenzolosoInput>();
		swing.center = mobile.transform;
		// The swing's reference point is half a unit to the right of the mobile's centre.
		swing.reference = thing<Transform>(mobile.gameObject, "tip", mobile.transform.position + Vector3.right * 0.5f);
		swing.inputCamera = mainCamera;
		// Drags on the mobile are measured through DropAreaPenzolosoInput, which feeds the swing.
		mobile.gameObject.AddComponent<DragGesture>().area = mobile.gameObject.AddComponent<DropAreaPenzolosoInput>();
		mobile.GetComponent<DropAreaPenzolosoInput>().penzoloso = swing;
	}

	GameObject bear;
	Penzoloso mobile;

	[Fact]
	public void J45_TheBearSingsOnlyWhenItsHandleIsPulledLongAndTheMobileSwingsOnlyFromItsArea()
	{
		enterRoom(true, 12, crib);
		Vector2 handle = onScreen(bear.transform.position);
		// A 30-pixel pull is too short to start the song, while a 250-pixel pull makes the bear
		// sing.
		drag(handle, handle + new Vector2(0, -30));
		Host.frames(10);
		Assert.False(bear.GetComponent<AudioSource>().isPlaying);
		drag(handle, handle + new Vector2(0, -250));
		Host.frames(10);
		Assert.True(bear.GetComponent<AudioSource>().isPlaying);

		Vector2 swing = onScreen(mobile.transform.position);
		// A drag starting 200 pixels to the right of the mobile, outside its area, leaves it
		// still. One starting from its centre sets it moving.
		drag(swing + Vector2.right * 200, swing + new Vector2(200, -100));
		Assert.Equal(Vector2.zero, mobile.linearSpeed);
		drag(swing, swing + Vector2.right * 40);
		Assert.NotEqual(Vector2.zero, mobile.linearSpeed);
	}
}
