/*
 * Tests of the baby-care room. Each class has a setup method that enterRoom runs while it builds
 * the scene; that method wires objectives, inputs, drop areas and animations, and keeps the parts
 * the test body needs in fields. The test then drives the game through Host with touches,
 * accelerations, the Escape key, frames and sent messages. It checks baby state, objective flags
 * and the saved data, where payouts are read as parentPoints under "babyStatus" and winCoins under
 * "objects". Touch and key helpers such as tap, back, button and monitor come from Builders
 * through the using static directive.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

public class ObjectiveTests : RoomTest
{
	ObjectiveManager manager;
	ObjectiveShower shower;
	ObjectiveShowerProxy popup;

	/// <summary>
	/// Builds feed, the care group of wash and dress, and two candidates for the dynamic slot, play
	/// and sing; the coin figures passed here are the ones the test later expects, for example 7
	/// for care.
	/// </summary>
	void objectives(GameObject s)
	{
		manager = objectiveManager(s);
		// With one dynamic slot the test can take Single() from currentDynamicObjectives, so
		// exactly one of play and sing must be drawn.
		manager.dynamicNumber = 1;
		// The chained assignment both gives feed its popup shower and keeps that shower in the
		// field for the popup checks.
		objective<ObjectiveSimple>(manager, "feed", true, 5).shower = shower = popupShower(s);
		ObjectiveGroup care = objective<ObjectiveGroup>(manager, "care", true, 7);
		care.objectives = new Objective[] { objective<ObjectiveSimple>(manager, "wash"), objective<ObjectiveSimple>(manager, "dress") };
		// Each part points back to its group and is not an end objective; the test then expects
		// the group's 7 coins only after both wash and dress are done.
		foreach (Objective part in care.objectives) { part.group = care; part.endObjective = false; }
		objective<ObjectiveSimple>(manager, "play", false, 3);
		objective<ObjectiveSimple>(manager, "sing", false, 3);
	}

	// The popup that shows a done objective: its animations end with the events the clips send.
	ObjectiveShower popupShower(GameObject s)
	{
		popup = child(s, "popup").AddComponent<ObjectiveShowerProxy>();
		// One MeshRenderer serves as icon, coins and points renderer at once.
		popup.icon = popup.coins = popup.points = popup.gameObject.AddComponent<MeshRenderer>();
		popup.coinsPos = popup.pointsPos = popup.transform;
		popup.coinsElement = child(popup.gameObject, "coins");
		popup.objects = new[] { child(popup.gameObject, "panel") };
		popup.gameObject.AddComponent<TouchGesture>();
		// The shower starts disabled; the test expects it enabled once feed is done and frames
		// have run.
		ObjectiveShower shower = child(s, "feed shower").AddComponent<ObjectiveShower>();
		shower.enabled = false;
		shower.proxy = popup;
		shower.inputs = new[] { popup.GetComponent<InputObject>() };
		shower.anim = shower.gameObject.AddComponent<Animator>();
		shower.sound = shower.gameObject.AddComponent<AudioSource>();
		shower.targetIcon = shower.targetPosition = shower.transform;
		shower.referenceCameraTargetIcon = mainCamera;
		ObjectiveShowerLanguage language = shower.gameObject.AddComponent<ObjectiveShowerLanguage>();
		language.button = shower.gameObject.AddComponent<FacebookSimpleAction>();
		return shower;
	}

	/// <summary>
	/// Read from the saved data each time, so the values follow every payout without caching.
	/// </summary>
	int points { get { return (data["babyStatus"].data as BabyStatusData).parentPoints; } }
	int coins { get { return (data["objects"].data as ObjectsData).winCoins; } }

	[Fact]
	public void J30_TheDaysObjectivesPayOnceWhenDoneWithAGroupABonusAndAPopup()
	{
		enterRoom(true, 12, objectives);
		Assert.Equal(5, manager.currentObjectives.Count);
		Objective dynamic = manager.currentDynamicObjectives.Single();

		// Setting done twice checks the single payout: after both sets the totals are still 100
		// points and 5 coins.
		manager.objectives["feed"].done = true;
		manager.objectives["feed"].done = true;
		Assert.Equal(new[] { 100, 5 }, new[] { points, coins });
		// Wash alone adds 100 points but no coins; dress then adds 100 points and the group's 7
		// coins, giving 300 and 12.
		manager.objectives["wash"].done = true;
		Assert.Equal(new[] { 200, 5 }, new[] { points, coins });
		manager.objectives["dress"].done = true;
		Assert.Equal(new[] { 300, 12 }, new[] { points, coins });
		// The dynamic objective adds 300 points and 3 coins, giving 600 and 15.
		dynamic.done = true;
		Assert.Equal(new[] { 600, 15 }, new[] { points, coins });

		// The clip events are sent by hand; a tap between them closes the popup, and after
		// endAnimationEnded the shower and its panel are expected off.
		Host.frames(20);
		Assert.True(shower.enabled && popup.objects[0].activeSelf);
		popup.SendMessage("animationEnded");
		tap(new Vector2(640, 600));
		popup.SendMessage("endAnimationEnded");
		Assert.False(shower.enabled || popup.objects[0].activeSelf);

		(data["objectives"].data as ObjectiveManager.ObjectiveData).changeDays(-1);
		// Shifting the saved day back one and running a frame is expected to reset feed to not
		// done while keeping five current objectives.
		Host.frame();
		Assert.False(manager.objectives["feed"].done);
		Assert.Equal(5, manager.currentObjectives.Count);
	}

	// A line of the objectives' list: its phrase, "{0}" followed by text, shows the parameter given.
	static TextMesh line(GameObject s, GameObject english, string name, string text, InternationalizationStringParameter parameter)
	{
		InternationalizationValue phrase = english.AddComponent<InternationalizationValue>();
		phrase.propertyName = name;
		// With text " of 2" the phrase becomes "{0} of 2", so a parameter of 0 shows "0 of 2".
		phrase.propertyValue = "{0}" + text;
		phrase.parameters = new[] { parameter };
		TextMesh mesh = child(s, name).AddComponent<TextMesh>();
		// The mesh takes its text from the phrase whose name equals baseString.
		mesh.gameObject.AddComponent<SyncronizeOverText>().baseString = name;
		return mesh;
	}

	[Fact]
	public void J30_TheObjectivesListNamesObjectivesWithoutAStrokeAndShowsStartedOnesInTheNormalColour()
	{
		TextMesh feed = null, care = null;
		GameObject english = null;
		// The setup lambda uses english, which only the services lambda sets, so this test relies
		// on services running before setup; otherwise the AddComponent calls on english would fail
		// on null.
		enterRoom(true, 12, s =>
		{
			objectives(s);
			// A Reference numbered 4 points at the manager; each parameter below finds the manager
			// through managerReference 4.
			Reference list = s.AddComponent<Reference>();
			list.reference = 4;
			list.referenced = manager.transform;
			// Every objective gets empty renderer and text arrays, so only the lines assigned
			// later are coloured by objectives.
			foreach (Objective o in manager.GetComponentsInChildren<Objective>())
			{
				o.renderers = new Renderer[0];
				o.texts = new TextMesh[0];
				o.textsPro = new TMPro.TextMeshPro[0];
			}
			// The action string names the phrase added in services, which is how the feed line
			// shows "Feed the baby".
			manager.transform.Find("feed").GetComponent<Objective>().actionString = "feedAction";
			InternationalizationStringParameterFromObjective one = english.AddComponent<InternationalizationStringParameterFromObjective>();
			one.objectiveName = "feed";
			one.managerReference = 4;
			feed = line(s, english, "feed line", "", one);
			// Counts how many of wash and dress are done; with neither done the care line reads "0
			// of 2".
			InternationalizationStringParameterFromObjectiveNumeric count = english.AddComponent<InternationalizationStringParameterFromObjectiveNumeric>();
			count.objectiveNames = new[] { "wash", "dress" };
			count.managerReference = 4;
			care = line(s, english, "care line", " of 2", count);
			// Only dress colours the care line; the test expects black, the normal colour, for it.
			manager.transform.Find("dress").GetComponent<Objective>().texts = new[] { care };
		}, services: m =>
		{
			english = m.transform.Find("internationalization/English").gameObject;
			phrases(m, new System.Collections.Generic.Dictionary<string, string> { { "feedAction", "Feed the baby" } });
		});
		Host.frames(3);
		Assert.Equal("Feed the baby", feed.text);
		Assert.Equal("0 of 2", care.text);
		Assert.Equal(Color.black, care.color);
	}
}

public class HugTests : RoomTest
{
	HugBaby hug;
	ObjectiveHug objective;

	/// <summary>
	/// A hug objective that needs 2 of rocking time and pays 100 points, handed to the hug input
	/// that measures it.
	/// </summary>
	void arms(GameObject s)
	{
		hug = hugArea(s);
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveHug>(manager, "hug");
		objective.totalTime = 2;
		objective.totalPoints = 100;
		hug.GetComponent<InputHugBaby>().objectives = new[] { objective };
	}

	int points { get { return (data["babyStatus"].data as BabyStatusData).parentPoints; } }

	// The phone swung from side to side, once a second, as far as swing (0: held still).
	void rock(int frames, float swing)
	{
		for (int i = 0; i < frames; i++)
		{
			// Sideways acceleration follows a sine with a period of 30 frames while y stays -1;
			// with swing 2 the x value at frame 7 is about 2 × 0.99, near its peak.
			Host.acceleration(new Vector3(swing * Mathf.Sin(i * 2 * Mathf.PI / 30), -1, 0));
			Host.frame();
		}
	}

	[Fact]
	public void J35_RockingTheHuggedBabyCalmsItAndEarnsPointsAndBackPutsItBackAbleToCry()
	{
		enterRoom(true, 12, arms);
		Assert.True(baby.state.crying);
		// The phone is held still before the hug so the first reading has no sideways motion.
		Host.acceleration(new Vector3(0, -1, 0));
		hug.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(40);
		Assert.True(baby.state.hugging && hug.GetComponent<InputHugBaby>().enabled);
		// While hugged, the room object is expected to hang from the hug joint.
		Assert.Same(hug.joint, room.transform.parent);

		// A second held still earns nothing; five seconds of swings of 2 then earn points, finish
		// the objective and stop the crying.
		rock(30, 0);
		Assert.Equal(0, points);
		rock(150, 2);
		Assert.True(points > 0);
		Assert.True(objective.done);
		Assert.False(baby.state.crying);

		// Back pressed for one frame, then 60 frames for the baby to return under the scene with
		// stopCryNumber at 0.
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Host.key(KeyCode.Escape, false);
		Host.frames(60);
		Assert.False(baby.state.hugging);
		Assert.Same(scene.transform, room.transform.parent);
		Assert.Equal(0, baby.stopCryNumber);
	}
}

public class FeedTests : RoomTest
{
	HugBaby hug;
	FeedMilk feed;
	ObjectiveFeed objective;

	/// <summary>
	/// A feed objective paying 4 coins after two counted feeds, with the bottle's drag level as the
	/// measure.
	/// </summary>
	void bottle(GameObject s)
	{
		hug = hugArea(s);
		feed = child(s, "feed area").AddComponent<FeedMilk>();
		feed.gameObject.AddComponent<AreaActionDispatcher>();
		feed.child = room.transform;
		feed.hugBaby = hug;
		feed.milk = child(s, "bottle level").AddComponent<DragAnimation>();
		feed.milk.joint = child(feed.milk.gameObject, "milk").transform;
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveFeed>(manager, "feed", true, 4);
		objective.numberOfRecurrences = 2;
		objective.biberon = feed.milk;
		feed.objectives = new[] { objective };
	}

	int points { get { return (data["babyStatus"].data as BabyStatusData).parentPoints; } }

	// The baby taken in the arms, then the bottle, filled down to this level of its drag, dropped on it.
	void feedWith(float level)
	{
		hug.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(40);
		// The bottle's level is set directly instead of dragging it.
		feed.milk.realPosition = level;
		feed.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Food);
		Host.frames(80);
		Assert.False(baby.state.feeding || baby.state.hugging);
	}

	[Fact]
	public void J31_ABottleWithNoHugAreaFeedsTheBabyToo()
	{
		enterRoom(true, 12, s => { bottle(s); feed.hugBaby = null; });
		feed.milk.realPosition = 0.5f;
		feed.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Food);
		Host.frames(80);
		Assert.False(baby.state.feeding);
		// The third space-separated word of the objective's parameter holds the count of feeds.
		Assert.Equal("1", objective.parameter.Split(' ')[2]);
	}

	[Fact]
	public void J31_ABottleFedToTheHuggedBabyCountsByItsLevelAndTwoFeedsPay()
	{
		enterRoom(true, 12, bottle);
		feedWith(0.3f);
		// A bottle at 0.3 counts, one at 1 does not and pays nothing, and the one at 0.5 makes the
		// second feed, paying 4 coins and at least 100 points.
		Assert.Equal("1", objective.parameter.Split(' ')[2]);
		feedWith(1f);
		Assert.Equal("1", objective.parameter.Split(' ')[2]);
		Assert.Equal(0, points);
		feedWith(0.5f);
		Assert.True(objective.done);
		Assert.Equal(4, (data["objects"].data as ObjectsData).winCoins);
		Assert.True(points >= 100);
	}
}

public class IllnessTests : RoomTest
{
	IllnessObjective illness;
	IllnessButton cure;
	ObjectViewer medicines;
	MyButton normal;

	/// <summary>
	/// An illness objective paying 6 coins with two diseases, cold and fever, cured after one
	/// second.
	/// </summary>
	void medicine(GameObject s)
	{
		ObjectiveManager manager = objectiveManager(s);
		illness = objective<IllnessObjective>(manager, "illness", true, 6);
		illness.patologiesBaseNames = new[] { "cold", "fever" };
		illness.secondsForCure = 1;
		BarDragInfo bar = child(s, "bar").AddComponent<BarDragInfo>();
		// The normal button sits above the medicines button on the bar; the test expects only one
		// of them shown at a time.
		normal = button(bar.gameObject, "care", new Rect(14, 560, 100, 100)).GetComponent<MyButton>();
		medicines = objectButton(bar, "medicines", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.Illness);
		room.otherObjects = medicines.GetComponent<ReorderableListBoxCollider>();
		// Medicine i cures disease i; its spoon feeder is numbered 7 and ends through the medicine
		// itself.
		for (int i = 0; i < 2; i++)
		{
			ObjectViewerInfo info = item(room.otherObjects, "medicine " + i);
			IllnessObject medicine = info.gameObject.AddComponent<IllnessObject>();
			medicine.illness = i;
			medicine.objective = illness;
			medicine.child = room.transform;
			medicine.feeder = child(s, "spoon feeding " + i).AddComponent<FeedMedicine>();
			medicine.feeder.child = room.transform;
			medicine.feeder.referenceNumber = 7;
			medicine.feeder.feedTerminator = medicine;
			medicine.permanentInputs = new InputObject[0];
		}
		// The drop area over the baby accepts only the Illness dragging type, the type the
		// medicines button drags.
		bar.dropArea = child(s, "areas").AddComponent<DropAreaCollection>();
		GameObject babyArea = child(bar.dropArea.gameObject, "baby area");
		babyArea.AddComponent<SphereCollider>();
		babyArea.AddComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.Illness };
		babyArea.AddComponent<AreaActionDispatcher>();
		cure = babyArea.AddComponent<IllnessButton>();
		cure.normalButton = normal;
		cure.illnessButton = medicines.GetComponent<MyButton>();
		cure.objective = illness;
		cure.viewer = medicines;
		cure.guiInfo = info;
		GameObject progress = child(s, "cure progress");
		progress.AddComponent<UnityEngine.UI.Image>();
		cure.progressiveTexture = progress.AddComponent<ProgressiveTexture>();
	}

	void dropOnBaby()
	{
		// The drag starts at the centre of the medicines button's rect, 14 + 50 and 400 + 50, and
		// ends on the baby's screen point.
		Builders.drag(new Vector2(64, 450), mainCamera.WorldToScreenPoint(room.transform.position));
		Host.frames(47);
	}

	[Fact]
	public void J32_OnAnIllDayOnlyTheRightMedicineCuresTheBabyAndPays()
	{
		// Two of each medicine are bought before the room is entered, so a cure can be seen as a
		// stock that drops from 2 to 1.
		enterRoom(true, 12, medicine, d => { foreach (string m in new[] { "medicine 0", "medicine 1" }) (d["objects"].data as ObjectsData).buyed[m] = 2; });
		Assert.True(medicines.gameObject.activeSelf);
		Assert.False(normal.gameObject.activeSelf);
		// With disease 0, right is "medicine 0" and wrong "medicine 1"; with disease 1 they swap.
		string right = "medicine " + illness.currentDisease, wrong = "medicine " + (1 - illness.currentDisease);

		// The wrong medicine neither starts a cure nor spends its stock.
		choose(medicines, wrong);
		dropOnBaby();
		Assert.False(baby.state.curingIllness);
		Assert.Equal(2, (data["objects"].data as ObjectsData).buyed[wrong]);

		choose(medicines, right);
		dropOnBaby();
		// The right one spends one unit and clears the disease to -1.
		Assert.Equal(1, (data["objects"].data as ObjectsData).buyed[right]);
		Assert.Equal(-1, illness.currentDisease);
		// Real time is waited, just over the one second of secondsForCure, before the frames that
		// finish the cure.
		System.Threading.Thread.Sleep(1100);
		Host.frames(2);
		Assert.True(illness.done);
		Assert.Equal(6, (data["objects"].data as ObjectsData).winCoins);
		Assert.True(normal.gameObject.activeSelf);
		Assert.False(medicines.gameObject.activeSelf);
	}
}

public class DiaperTests : RoomTest
{
	ObjectiveDiaper diaper;
	ObjectViewer viewer;

	/// <summary>
	/// A diaper objective paying 2 coins; 8 * 3600 and 9 * 3600 are 28800 and 32400, the hours 8
	/// and 9 counted in seconds.
	/// </summary>
	void diapers(GameObject s)
	{
		ObjectiveManager manager = objectiveManager(s);
		diaper = objective<ObjectiveDiaper>(manager, "diaper", true, 2);
		diaper.baby = room.transform;
		diaper.startInitTime = 8 * 3600;
		diaper.stopInitTime = 9 * 3600;
		viewer = objectButton(child(s, "diaper bar").AddComponent<BarDragInfo>(), "diapers", new Rect(1180, 0, 100, 100), InputHighlighterButton.DraggingType.Observe);
		// The list holds the dirty diaper at index 0 and the clean one at index 1.
		foreach (string d in new[] { "dirty diaper", "clean diaper" })
			viewer.GetComponent<ReorderableListBoxCollider>().list.Add(child(viewer.gameObject, d).AddComponent<BoxCollider>());
		DiaperConfigurator configurator = viewer.gameObject.AddComponent<DiaperConfigurator>();
		configurator.objectives = new[] { diaper };
		diaper.diaperConfigurator = configurator;
		// The configurator is appended to the viewer's enable array, keeping its existing entries.
		viewer.enable = viewer.enable.Concat(new MonoBehaviour[] { configurator }).ToArray();
		viewer.gameObject.AddComponent<DropAreaBaby>().baby = room.transform;
		viewer.GetComponent<DropAreaBaby>().reference = 11;
	}

	/// <summary>
	/// Looked up under child on every read, so the check found is the current one.
	/// </summary>
	DiaperCheck check { get { return child.GetComponentInChildren<DiaperCheck>(); } }

	void observe(bool swipeToClean)
	{
		// Observing the diaper check opens the viewer, which must be expanded after 20 frames.
		check.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Observe);
		Host.frames(20);
		Assert.True(viewer.expanded);
		if (swipeToClean)
		{
			Host.touch(0, TouchPhase.Began, new Vector2(900, 300));
			Host.frame();
			// The finger moves leftwards from 900 through 700, 500 and 300 at y 300, one step a
			// frame.
			for (int x = 700; x >= 300; x -= 200) { Host.touch(0, TouchPhase.Moved, new Vector2(x, 300)); Host.frame(); }
			Host.touch(0, TouchPhase.Ended, new Vector2(300, 300));
			Host.frames(45);
		}
		// A tap away from the viewer closes it.
		tap(new Vector2(300, 600));
		Host.frames(20);
	}

	[Fact]
	public void J33_TheDiaperIsChangedWhenTheViewerClosesOnTheCleanOne()
	{
		enterRoom(true, 12, diapers);
		Assert.True(check.dirty);
		Assert.Same(diaper, check.objective);

		// Closing on the first, dirty diaper leaves the objective open; swiping to the clean one
		// first completes it and pays 2 coins.
		observe(false);
		Assert.False(diaper.done);
		observe(true);
		Assert.True(diaper.done);
		Assert.Equal(2, (data["objects"].data as ObjectsData).winCoins);
		// A new observation shows the check no longer dirty and the viewer centred on the clean
		// diaper.
		check.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Observe);
		Assert.False(check.dirty);
		Assert.Equal("clean diaper", viewer.objectsToExpand.list[viewer.centralObject].name);
	}
}

public class BathTests : RoomTest
{
	PlayAnimation toBath;
	LavatoioAnimation lid;
	ObjectiveWash objective;
	Transform tub;

	void bathroom(GameObject s)
	{
		// The prefab is registered before Resources.Load fetches it for the sponge's drop at the
		// end of this setup.
		Host.prefab("drop", d => d.AddComponent<Drop>());
		CameraRotation rotation = cameraRotation();
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveWash>(manager, "wash", true, 9);
		objective.numberOfRecurrences = 1;
		IllnessObjective illness = objective<IllnessObjective>(manager, "illness");
		// The illness objective gets fixed day figures, 5 and 5, with a sure illness from day 1,
		// and a single disease.
		illness.minDays = illness.maxDays = 5;
		illness.minDaysForSureIllness = 1;
		illness.patologiesBaseNames = new[] { "cold" };

		GameObject bath = child(s, "bath");
		bath.transform.position = new Vector3(0, -1.5f, 0);
		toBath = bath.AddComponent<PlayAnimation>();
		toBath.objectToAnimate = mainCamera.gameObject.AddComponent<Animation>();
		toBath.animationClip = Host.animationClip("to bath", 0.5f);
		toBath.objectToAnimate.AddClip(toBath.animationClip, "to bath");
		toBath.cameraRotation = rotation;
		toBath.guiInfo = info;
		toBath.baby = room.transform;
		// The dressing animation shares the camera's Animation and the clip of the way to the
		// bath.
		PlayAnimation toDressing = child(s, "dressing").AddComponent<PlayAnimation>();
		toDressing.objectToAnimate = toBath.objectToAnimate;
		toDressing.animationClip = toBath.animationClip;
		toDressing.cameraRotation = rotation;

		lid = bath.AddComponent<LavatoioAnimation>();
		lid.inputCamera = mainCamera;
		lid.joint = child(bath, "lid edge").transform;
		lid.positions = new[] { bath.AddComponent<BonePositionInformations>() };
		// The lid's two positions are zero and one unit right, matching its clip's curve of the
		// lid edge's x from 0 to 1 over a second.
		lid.positions[0].positions = new[] { Vector3.zero, Vector3.right };
		lid.animations = new[] { Host.animationClip("open lid", 1f) };
		lid.animations[0].SetCurve("lid edge", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, 1, 1));
		bath.AddComponent<Animation>().AddClip(lid.animations[0], "open lid");
		bath.AddComponent<BoxCollider>().size = new Vector3(3, 1, 1);
		bath.GetComponent<DragGesture>().area = bath.AddComponent<DropAreaCollider>();

		WashBaby wash = bath.AddComponent<WashBaby>();
		wash.child = room.transform;
		wash.target = (tub = child(bath, "tub").transform);
		wash.backTarget = s.transform;
		wash.fadeCamera = bath.AddComponent<FullscreenFade>();
		wash.fadeTime = 0.2f;
		wash.washObjective = objective;
		wash.followObjective = true;
		wash.illnessObjective = illness;
		wash.playAnimation = toBath;
		wash.playAnimationDress = toDressing;
		wash.guiInfo = info;

		GameObject sponge = child(bath, "sponge");
		ChildAnimationOnDrag rub = sponge.AddComponent<ChildAnimationOnDrag>();
		sponge.AddComponent<DragGesture>().area = sponge.AddComponent<DropAreaRect>();
		// The sponge is grabbed in a 150-pixel rect whose centre, 1175 and 175, is where the
		// test's strokes begin.
		sponge.GetComponent<DropAreaRect>().rect = new Rect(1100, 100, 150, 150);
		rub.input = wash.sponge = sponge.GetComponent<InputObject>();
		rub.soap = child(bath, "soap").AddComponent<InputObject>();
		rub.mainArea = child(bath, "body area").AddComponent<DropAreaBaby>();
		((DropAreaBaby)rub.mainArea).baby = room.transform;
		rub.faceArea = child(bath, "face area").AddComponent<DropAreaRect>();
		rub.child = room.transform;
		rub.dragCamera = mainCamera;
		// Wash points and the maximum drag points are both 0.5.
		rub.washPoints = rub.maxDragPoints = 0.5f;
		rub.objectives = new Objective[] { objective };
		rub.backObject = toBath;
		rub.washBaby = wash;
		rub.drop = Resources.Load<GameObject>("drop").GetComponent<Drop>();
	}

	// A drag to a point, then rubbing there for a second.
	static void drag(Vector2 from, Vector2 to, int rub = 0)
	{
		Host.touch(0, TouchPhase.Began, from);
		Host.frame();
		// Up to four the finger advances a quarter of the way a frame; beyond four Vector2.Lerp
		// clamps at the target, and i % 2 shifts odd frames 10 pixels right, so rub 30 adds 30
		// frames of jiggle there.
		for (int i = 1; i <= 4 + rub; i++)
		{
			Host.touch(0, TouchPhase.Moved, Vector2.Lerp(from, to, i / 4f) + Vector2.right * (i > 4 ? 10 * (i % 2) : 0));
			Host.frame();
		}
		Host.touch(0, TouchPhase.Ended, to);
		Host.frames(3);
	}

	[Fact]
	public void J34_TheLidOpenedStartsTheBathAndStrokesOnTheBodyWashTheBaby()
	{
		enterRoom(true, 12, bathroom);
		// The trip to the bath is started, then the lid's edge is found on screen.
		toBath.act();
		Host.frames(30);
		Vector2 edge = mainCamera.WorldToScreenPoint(lid.joint.position);
		// A 10-pixel pull of the lid is not enough to move the baby into the tub; a 200-pixel pull
		// is.
		drag(edge, edge + Vector2.right * 10);
		Host.frames(40);
		Assert.NotSame(tub, room.transform.parent);
		drag(edge, edge + Vector2.right * 200);
		Host.frames(60);
		Assert.Same(tub, room.transform.parent);
		Assert.True(baby.state.washing);
		// In the bath the body's renderer casts no shadow; it casts again once the baby is back.
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, body.GetComponent<Renderer>().shadowCastingMode);

		// Rubbing at y 600 alone does not finish the washing.
		drag(new Vector2(1175, 175), new Vector2(1175, 600), 30);
		Assert.False(objective.done);
		toBath.SendMessage("completedAnimationNTimes"); // the event of the soap's clip, rubbed enough for the sponge again
		// Rubbing at the tub's screen point after the soap event finishes it and pays 9 coins.
		drag(new Vector2(1175, 175), mainCamera.WorldToScreenPoint(tub.position), 30);
		Assert.True(objective.done);
		Assert.Equal(9, (data["objects"].data as ObjectsData).winCoins);
		Host.frames(90);
		Assert.Same(scene.transform, room.transform.parent);
		Assert.False(baby.state.washing);
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, body.GetComponent<Renderer>().shadowCastingMode);
	}
}

public class PlayAnimationTests : RoomTest
{
	PlayAnimation toShelf;
	PlayAnimationUse lookUp;
	GameObject action, choice;

	void shelf(GameObject s)
	{
		CameraRotation rotation = cameraRotation();
		Animation cameraAnimation = mainCamera.gameObject.AddComponent<Animation>();
		AnimationClip clip = Host.animationClip("to shelf", 1f), up = Host.animationClip("look up", 1f);
		// The way to the shelf moves the camera's z from -5 to -3 in a second; looking up moves
		// its y from 0 to 2.
		clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, -5, 1, -3));
		up.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 0, 1, 2));
		cameraAnimation.AddClip(clip, clip.name);
		cameraAnimation.AddClip(up, up.name);
		toShelf = child(s, "shelf").AddComponent<PlayAnimation>();
		toShelf.objectToAnimate = cameraAnimation;
		toShelf.animationClip = clip;
		toShelf.cameraRotation = rotation;
		toShelf.place = GUIState.Place.Shelf;
		toShelf.guiInfo = info;
		toShelf.baby = room.transform;
		// Cry timings of 500 at the shelf and 50 back in the room, which visit reads off the baby.
		toShelf.currentMinCryIn = toShelf.currentMaxCryIn = 500;
		toShelf.currentMinCryOut = toShelf.currentMaxCryOut = 50;
		// Three ways to start the same animation: a button's ActionSelected, a choice's
		// objectSelected and a tap on the sprite.
		action = child(s, "shelf button");
		action.AddComponent<PlayAnimationAction>().playAnimation = toShelf;
		choice = child(s, "shelf choice");
		choice.AddComponent<PlayAction>().receiver = toShelf;
		GameObject sprite = child(toShelf.gameObject, "shelf sprite");
		sprite.AddComponent<SpriteRenderer>();
		sprite.AddComponent<TriggerActionSprite>().obj = toShelf.gameObject;
		sprite.AddComponent<TouchGesture>().area = sprite.AddComponent<DropAreaRect>();
		// The tap at 1050 and 550 hits the centre of this rect.
		sprite.GetComponent<DropAreaRect>().rect = new Rect(1000, 500, 100, 100);
		lookUp = child(s, "ceiling area").AddComponent<PlayAnimationUse>();
		lookUp.gameObject.AddComponent<AreaActionDispatcher>();
		lookUp.objectToAnimate = cameraAnimation;
		lookUp.animationClip = up;
		lookUp.cameraRotation = rotation;
		lookUp.guiInfo = info;
		lookUp.baby = room.transform;
		// Looking up sets a maximum wait to cry of 700.
		lookUp.currentMaxWaitCryIn = 700;
	}

	// Started, Back refused mid-clip, at the shelf with its cry timings, then Back to the room.
	void visit(System.Action start)
	{
		start();
		Host.frames(10);
		// Back after 10 frames, mid-clip, is expected to be refused, since the test then finds the
		// camera at the shelf.
		back();
		Host.frames(30);
		Assert.Equal(GUIState.Place.Shelf, info.place);
		Assert.Equal(-3f, mainCamera.transform.localPosition.z, 2);
		Assert.Equal(new[] { 500f, 500f }, new[] { baby.currentMinCry, baby.currentMaxCry });
		back();
		Host.frames(40);
		Assert.Equal(GUIState.Place.Room, info.place);
		Assert.Equal(-5f, mainCamera.transform.localPosition.z, 2);
		Assert.Equal(new[] { 50f, 50f }, new[] { baby.currentMinCry, baby.currentMaxCry });
	}

	[Fact]
	public void J36_AnimatedActionsTakeTheCameraThereWithTheirCryTimingsAndBackReversesThem()
	{
		enterRoom(true, 12, shelf);
		// Each start is visited in turn, so every route must also return the room's timings.
		visit(() => action.SendMessage("ActionSelected"));
		visit(() => choice.SendMessage("objectSelected"));
		visit(() => tap(new Vector2(1050, 550)));

		// After looking up, the camera stands 2 higher with the 700 wait, and Back brings y to 0.
		lookUp.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(40);
		Assert.Equal(2f, mainCamera.transform.localPosition.y, 2);
		Assert.Equal(700f, baby.currentMaxWaitCry);
		back();
		Host.frames(40);
		Assert.Equal(0f, mainCamera.transform.localPosition.y, 2);
	}

	[Fact]
	public void J36_ASpriteStandsWhereItsReferenceIsOnTheScreen()
	{
		ManageSpriteInScene sprite = null;
		// Built with Host.build alone, without a room.
		Host.build(() =>
		{
			Camera view = new GameObject("camera").AddComponent<Camera>();
			view.transform.position = new Vector3(0, 0, -5);
			GameObject go = new GameObject("sprite");
			go.AddComponent<SpriteRenderer>();
			sprite = go.AddComponent<ManageSpriteInScene>();
			sprite.camera = view;
			sprite.followers = new MonoBehaviour[0];
			sprite.reference = new GameObject("marker").AddComponent<GUITexture>();
			// The marker is at the middle of the screen in 0 to 1 units, so the sprite is expected
			// at x 0, under a camera at x 0, and at z 5.
			sprite.reference.transform.position = new Vector3(0.5f, 0.5f, 0);
		});
		Host.frame();
		Assert.Equal(5f, sprite.transform.position.z, 3);
		Assert.Equal(0f, sprite.transform.position.x, 3);
	}

	[Fact]
	public void J36_AnAnimatedActionWithoutACameraRotationPlaysToo()
	{
		// Removing the camera rotation after setup checks that the clip still plays.
		enterRoom(true, 12, s => { shelf(s); lookUp.cameraRotation = null; });
		lookUp.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(40);
		Assert.Equal(2f, mainCamera.transform.localPosition.y, 2);
	}
}

public class CoinTests : RoomTest
{
	TextMonitor coins, points;
	Animation ride;

	void road(GameObject s)
	{
		coins = monitor(s, "coins", TextMonitor.MonitorType.Coins);
		points = monitor(s, "points", TextMonitor.MonitorType.ParentPoints);
		GameObject car = child(s, "toy car");
		// The car starts at x -3 and its clip drives it to x 3 in a second, at the height of the
		// three coins.
		car.transform.position = new Vector3(-3, 3, 0);
		ride = car.AddComponent<Animation>();
		AnimationClip drive = Host.animationClip("drive", 1f);
		drive.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, -3, 1, 3));
		ride.AddClip(drive, "drive");
		GameObject sensor = child(car, "sensor");
		sensor.AddComponent<BoxCollider>().isTrigger = true;
		DynamicCollider dynamic = sensor.AddComponent<DynamicCollider>();
		dynamic.coins = coins;
		dynamic.points = points;
		// Three coins, at x -1.5, 0 and 1.5, each worth 10 points.
		foreach (float x in new[] { -1.5f, 0f, 1.5f })
		{
			GameObject coin = child(s, "coin");
			coin.transform.position = new Vector3(x, 3, 0);
			coin.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			coin.AddComponent<CollectCoin>().points = 10;
		}
	}

	[Fact]
	public void J37_CoinsPassedOverCountOnceAndArePaidAtTheEnd()
	{
		enterRoom(true, 12, road);
		ride.Play("drive");
		Host.frames(40);
		// The clip is replayed backwards from its end, so the car passes each coin a second time.
		ride["drive"].speed = -1;
		ride.Play("drive");
		ride["drive"].time = 1;
		Host.frames(40);
		// Each coin counts once: 3 coins and 3 × 10 = 30 points as extra, shown on the counter but
		// not yet saved.
		Assert.Equal(new[] { 3, 30 }, new[] { coins.extraPoints, points.extraPoints });
		Assert.Contains("  3", coins.GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.Equal(0, (data["objects"].data as ObjectsData).winCoins);
		// Finalizing the counters moves the extra into the saved coins and points.
		coins.finalize();
		points.finalize();
		Assert.Equal(3, (data["objects"].data as ObjectsData).winCoins);
		Assert.Equal(30, (data["babyStatus"].data as BabyStatusData).parentPoints);
	}
}
