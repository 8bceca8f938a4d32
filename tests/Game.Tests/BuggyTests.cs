/*
 * Builds a room with a buggy button tied to an ObjectiveBuggy, and an outdoor scene, registered
 * with Host.scene, in which a BuggyMover rides the street's animation while generators place
 * coins, people and sewer workers from prefabs made with Host.prefab. The ride test taps the
 * button, tilts the device with Host.acceleration, runs 300 frames and checks the coins earned,
 * the return to the mover's sceneName and that a second tap only shows the premium box. The home
 * test builds three hood clips and three sets of bone positions for OpenBuggy, then drags once
 * beside the handle and once along it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

// The buggy ride: the room's buggy button, and the outdoor scene: a street whose clip carries the three lanes
// (left, middle, right) 20 units on, two coins on the left lane, two places for people and two sewer covers.
public class BuggyTests : MiniGameTest
{
	ObjectiveBuggy objective;
	TextBoxShower premiumBox;
	BuggyMover mover;

	void buggyButton(GameObject s)
	{
		objective = objective<ObjectiveBuggy>(objectiveManager(s), "buggy");
		// With one normal run allowed, the ride test's second tap leaves the game in stanzetta and
		// shows the premium box.
		objective.numberOfNormalRuns = 1;
		// The rect spans x 1180 to 1280 and y 600 to 700, so the taps at (1230, 650) hit its
		// centre.
		ButtonInput button = Builders.button(child(s, "bar"), "buggy", new Rect(1180, 600, 100, 100));
		button.gameObject.AddComponent<ButtonBuggy>().objective = objective;
		button.GetComponent<ButtonBuggy>().buggyScene = "outdoor";
		button.GetComponent<ButtonBuggy>().box = premiumBox = box(s, "premium box");
	}

	void outdoor(GameObject s)
	{
		Host.prefab("street coin", c =>
		{
			c.AddComponent<BoxCollider>().isTrigger = true;
			c.AddComponent<CollectCoin>();
		});
		Host.prefab("walker person", p =>
		{
			WalkingPerson person = p.AddComponent<WalkingPerson>();
			person.anim = p.AddComponent<Animation>();
			person.anim.clip = Host.animationClip("walk", 1);
			person.walkingPersonStart = thing<WalkingPersonStart>(p, "start", Vector3.zero);
		});
		GameObject street = child(s, "street");
		mover = child(s, "buggy").AddComponent<BuggyMover>();
		// Matches the 20 units that the street clip's curve carries the lanes along z in its one
		// second.
		mover.length = 20;
		mover.speed = 5;
		mover.numberOfSections = 4;
		mover.initialWaitTime = 0.2f;
		// The scene the ride test expects after the ride ends.
		mover.sceneName = "stanzetta";
		mover.rails = street.AddComponent<Animation>();
		mover.rails.clip = Host.animationClip("street", 1);
		mover.rails.clip.SetCurve("lanes", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, 1, 20));
		GameObject lanes = child(street, "lanes");
		// Left, middle and right lanes sit at local x -1, 0 and 1.
		mover.joints = new[] { thing<Transform>(lanes, "left", new Vector3(-1, 0, 0)), thing<Transform>(lanes, "middle", Vector3.zero), thing<Transform>(lanes, "right", new Vector3(1, 0, 0)) };
		mover.baseRadius = thing<SphereCollider>(mover.gameObject, "wheels", Vector3.zero);
		mover.baseRadius.radius = 0.3f;
		mover.baseColliders = mover.baseNeutralColliders = mover.baseMoveableColliders = new Transform[0];
		mover.buggy = child(mover.gameObject, "body").transform;
		mover.regularWheel = child(mover.buggy.gameObject, "front wheels").transform;
		mover.inverseWheel = child(mover.buggy.gameObject, "back wheels").transform;
		// Places the four wheel points at the corners of a unit square: i % 2 - 0.5 gives -0.5,
		// 0.5, -0.5, 0.5 for x, and integer i / 2 - 0.5 gives -0.5, -0.5, 0.5, 0.5 for z.
		mover.rotoTranslations = Enumerable.Range(0, 4).Select(i => thing<Transform>(mover.buggy.gameObject, "wheel " + i, new Vector3(i % 2 - 0.5f, 0, i / 2 - 0.5f))).ToArray();
		mover.rotoTranslationRay = thing<Transform>(mover.buggy.gameObject, "axle", new Vector3(-0.5f, 0.2f, -0.5f));
		mover.elementsAdvancing = new float[0];
		mover.coins = monitor(s, "coins");
		mover.points = monitor(s, "points");
		mover.baby = child(mover.buggy.gameObject, "seat").transform;
		((GameObject)Object.Instantiate(Resources.Load<GameObject>("baby"))).transform.parent = mover.baby;
		mover.buggyAnimation = mover.buggy.gameObject.AddComponent<Animation>();
		mover.buggyAnimation.clip = Host.animationClip("bump", 0.5f);
		mover.helpSlides = mover.gameObject.AddComponent<HelpSlides>();
		mover.broadcastGroup = street.transform;
		DynamicCollider bumper = thing<DynamicCollider>(mover.gameObject, "bumper", Vector3.zero);
		bumper.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		bumper.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
		bumper.coins = mover.coins;
		bumper.points = mover.points;

		CoinGenerator coins = street.AddComponent<CoinGenerator>();
		coins.coin = Resources.Load<GameObject>("street coin");
		coins.numberOfCoins = 2;
		coins.coinReferences = new[] { child(street, "coin places").transform };
		for (int i = 0; i < 2; i++)
			thing<CoinGroup>(coins.coinReferences[0].gameObject, "coin place " + i, new Vector3(-1.2f, 0, 6 + 6 * i)).group = i;
		PeopleGenerator people = street.AddComponent<PeopleGenerator>();
		people.people = new[] { Resources.Load<GameObject>("walker person") };
		people.numberOfPeople = 1;
		// Two possible spots, at x 3 and z 8 and 14, for the single person asked for.
		people.peopleReferences = new[] { thing<Transform>(street, "corner", new Vector3(3, 0, 8)), thing<Transform>(street, "crossing", new Vector3(3, 0, 14)) };
		people.baseAnim = street.AddComponent<Animation>();
		SewerCoverGenerator covers = street.AddComponent<SewerCoverGenerator>();
		covers.covers = new[] { thing<Transform>(street, "cover 1", new Vector3(4, 0, 4)), thing<Transform>(street, "cover 2", new Vector3(4, 0, 10)) };
		covers.workers = covers.covers.Select(c => thing<Transform>(street, "worker at " + c.name, c.localPosition)).ToArray();
		// Every worker starts hidden, and numberOfWorkers is 1; the ride test asserts exactly one
		// is active after the scene loads.
		foreach (Transform worker in covers.workers) worker.gameObject.SetActive(false);
		covers.numberOfWorkers = 1;
	}

	[Fact]
	public void J44_TheBuggyRideSteeredOntoTheCoinsPaysThemInTheRoomAndWithoutPremiumOnlyOnce()
	{
		enterRoom(true, 12, buggyButton, d => (d["objects"].data as ObjectsData).helpSlidesDone = true);
		// The builder runs only when the game loads "outdoor", the scene named by ButtonBuggy's
		// buggyScene.
		Host.scene("outdoor", () => scene("outdoor", outdoor));
		Host.acceleration(new Vector3(0, -1, 0));
		tap(new Vector2(1230, 650));
		// Twenty frames of the default 1/30 second, about two thirds of a second, for the scene
		// change to complete.
		Host.frames(20);
		Assert.Equal("outdoor", MySceneManager.getCurrent().sceneName);
		Assert.Equal(2, Object.FindObjectsOfType<CollectCoin>().Length);
		Assert.Single(Object.FindObjectsOfType<WalkingPerson>());
		Assert.Single(Object.FindObjectsOfType<SewerCoverGenerator>()[0].workers, w => w.gameObject.activeSelf);

		// A tilt toward negative x, the side of the coins' lane; -0.8 and -0.6 keep the vector's
		// length at 1, like the straight-down (0, -1, 0) before it.
		Host.acceleration(new Vector3(-0.8f, -0.6f, 0));
		// At the default 1/30 second a frame, 300 frames are ten seconds of ride.
		Host.frames(300);
		Assert.Equal("stanzetta", MySceneManager.getCurrent().sceneName);
		// Both generated coins were collected.
		Assert.Equal(2, coins);
		Assert.Equal(1, objective.timesInTheDay);
		tap(new Vector2(1230, 650));
		Host.frames(20);
		Assert.True(premiumBox.gui.enabled);
		Assert.Equal("stanzetta", MySceneManager.getCurrent().sceneName);
	}

	// The buggy at home: its hood opens in three steps (open1-3) as its handle is dragged up along them.
	[Fact]
	public void J44_DraggingTheBuggysHandleOpensItButADragBesideItDoesNot()
	{
		Transform hood = null;
		startGame("home", s =>
		{
			Camera camera = thing<Camera>(s, "camera", new Vector3(0, 0, -5));
			GameObject buggy = child(s, "buggy");
			Animation steps = buggy.AddComponent<Animation>();
			hood = child(buggy, "hood").transform;
			for (int i = 0; i < 3; i++)
			{
				AnimationClip open = Host.animationClip("open" + (i + 1), 1);
				// The three clips turn the hood about x through 0 to 30, 30 to 60 and 60 to 90
				// degrees, one step each.
				open.SetCurve("hood", typeof(Transform), "localEulerAngles.x", AnimationCurve.Linear(0, 30 * i, 1, 30 * i + 30));
				steps.AddClip(open, open.name);
			}
			OpenBuggy opening = buggy.AddComponent<OpenBuggy>();
			opening.touchCamera = camera;
			opening.touches = buggy.AddComponent<AutomataBankBasicTouches>();
			opening.pos1 = buggy.AddComponent<BonePositionInformations>();
			opening.pos1.positions = new[] { Vector3.zero };
			opening.pos2 = thing<BonePositionInformations>(buggy, "second", Vector3.zero);
			opening.pos2.positions = new[] { new Vector3(0, 0.5f, 0) };
			opening.pos3 = thing<BonePositionInformations>(buggy, "third", Vector3.zero);
			// The positions rise along y in steps of 0.5, from 0 at the first set to 1.5 at the
			// last.
			opening.pos3.positions = new[] { new Vector3(0, 1, 0), new Vector3(0, 1.5f, 0) };
			BuggyTouch handle = thing<BuggyTouch>(buggy, "handle", Vector3.zero);
			handle.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
			handle.buggy = opening;
		});
		// Taken as the screen point of the handle, which sits at the origin with the camera at z
		// -5.
		Vector2 handle = new Vector2(640, 360);
		// This drag starts 200 pixels to the right of the handle and rises 250, and the hood stays
		// at 0 degrees to one decimal place.
		drag(handle + new Vector2(200, 0), handle + new Vector2(200, 250));
		Assert.Equal(0f, hood.localRotation.eulerAngles.x, 1);
		drag(handle, handle + new Vector2(0, 250));
		// Starting on the handle, the same 250-pixel rise turns the hood into the 60 to 90 degree
		// range, which only open3's curve covers.
		Assert.InRange(hood.localRotation.eulerAngles.x, 60, 90);
	}
}
