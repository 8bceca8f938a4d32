/*
 * Builds one mini-game at a time on the room that RoomTest sets up, and plays it with simulated
 * taps, drags, touches and tilts. MiniGameTest holds the helpers the games share: world-to-screen
 * rects, components placed under a parent, camera ways for PlayAnimation and PlayAnimationUse, and
 * the games bar with its slot. Each game class has a builder, passed to enterRoom, that wires the
 * action, objective, help and bars. A test then starts the way, steps frames, and checks where the
 * baby is parented, the objective counts and the coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;
using Object = UnityEngine.Object;

// The room's games, each reached by its PlayAnimation, as the room area's tests build the room.
public abstract class MiniGameTest : RoomTest
{
	protected Rect screenRect(Vector3 world, float half = 60, Camera camera = null)
	{
		// The rect is a square with sides of 2 * half, centred on the projected point. With the
		// default half of 60, a point at (640, 360) gives Rect(580, 300, 120, 120).
		Vector2 p = (camera ?? mainCamera).WorldToScreenPoint(world);
		return new Rect(p.x - half, p.y - half, 2 * half, 2 * half);
	}

	protected Vector2 onScreen(Vector3 world) { return mainCamera.WorldToScreenPoint(world); }

	protected T thing<T>(GameObject parent, string name, Vector3 position) where T : Component
	{
		GameObject go = child(parent, name);
		go.transform.position = position;
		// A Transform cannot be added with AddComponent, so for T = Transform the object's own
		// transform is returned. The cast through Component is needed because T is generic.
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	// The camera's way to a game: the PlayAnimation whose end and reverse start the game and end it.
	protected PlayAnimation way(GameObject s, GameObject game, CameraRotation rotation)
	{
		PlayAnimation play = game.AddComponent<PlayAnimation>();
		// The camera's Animation is reused when it already exists, so several ways can add their
		// clips to the same component.
		play.objectToAnimate = mainCamera.GetComponent<Animation>() ?? mainCamera.gameObject.AddComponent<Animation>();
		// Each clip lasts 0.3 s and is registered under its own name, "to " plus the game's name.
		play.animationClip = Host.animationClip("to " + game.name, 0.3f);
		play.objectToAnimate.AddClip(play.animationClip, play.animationClip.name);
		play.cameraRotation = rotation;
		play.guiInfo = info;
		return play;
	}

	/// <summary>
	/// gameSlot stays null until gamesBar runs. Tests then dispatch SlotAccessories on it instead
	/// of dragging a game out of the bar.
	/// </summary>
	protected SlotPositioningGames gameSlot;

	// The games bar and the game slot its items are dropped on.
	protected ObjectViewer gamesBar(GameObject s)
	{
		// The games bar button sits at Rect(14, 200, 100, 100) and carries the SlotAccessories
		// type.
		ObjectViewer games = objectButton(child(s, "games bar").AddComponent<BarDragInfo>(), "games", new Rect(14, 200, 100, 100), InputHighlighterButton.DraggingType.SlotAccessories);
		gameSlot = thing<SlotPositioningGames>(s, "game slot", Vector3.zero);
		gameSlot.viewer = games;
		gameSlot.gameObject.AddComponent<AreaActionDispatcher>();
		return games;
	}

	// The camera's way to a game the hand (Use) is dropped on.
	protected PlayAnimationUse useWay(GameObject game, CameraRotation rotation)
	{
		PlayAnimationUse play = game.AddComponent<PlayAnimationUse>();
		// The dispatcher lets a test send Use to the game directly instead of dropping the hand on
		// it.
		game.AddComponent<AreaActionDispatcher>();
		play.objectToAnimate = mainCamera.GetComponent<Animation>() ?? mainCamera.gameObject.AddComponent<Animation>();
		play.animationClip = Host.animationClip("to " + game.name, 0.3f);
		play.objectToAnimate.AddClip(play.animationClip, play.animationClip.name);
		play.cameraRotation = rotation;
		play.guiInfo = info;
		return play;
	}

	/// <summary>
	/// The value is read from the data on every access, so asserts see the coins at that moment.
	/// </summary>
	protected int coins { get { return (data["objects"].data as ObjectsData).winCoins; } }
}

public class HighChairTests : MiniGameTest
{
	HighChairAction chair;
	PlayAnimation toChair;
	ObjectiveHighChair objective;
	ObjectViewer book;
	Rect spoonRect, plateRect, faceRect, glassRect;

	void highChair(GameObject s)
	{
		CameraRotation rotation = cameraRotation();
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveHighChair>(manager, "high chair", true, 8);
		objective.inactiveForDays = 0;
		GameObject game = child(s, "high chair");
		toChair = way(s, game, rotation);
		chair = game.AddComponent<HighChairAction>();
		chair.playAnimation = toChair;
		chair.objective = objective;
		chair.child = room.transform;
		chair.target = thing<Transform>(game, "seat", new Vector3(2, 0.5f, 0));
		chair.backTarget = s.transform;
		chair.fadeCamera = game.AddComponent<FullscreenFade>();
		chair.fadeTime = 0.1f;
		chair.goBackDelay = 0.2f;
		chair.objectsDataString = "objects";
		// A single 64 by 16 texture serves every bar and indicator of the chair.
		chair.bar = chair.overlay = chair.spoonLife = chair.indicator = new Texture2D(64, 16, TextureFormat.RGBA32, false);
		chair.spoonsNumbers = new Texture[] { chair.bar, chair.bar, chair.bar };
		chair.relativeXsForMiniSpoons = new[] { 0.1f, 0.2f, 0.3f };
		// With all half sizes at zero, hunger starts at exactly 50, and eating adds no spread.
		chair.initialHungryCenter = 50;
		chair.initialHungryHalfSize = chair.eatCenter = chair.eatHalfSize = 0;
		chair.plate = thing<Animation>(game, "plate", new Vector3(1, -1, 0));
		chair.plate.clip = Host.animationClip("empty plate", 1f);
		chair.helpAction = game.AddComponent<HelpAction>();
		chair.slides = game.AddComponent<HelpSlides>();
		BarDragInfo books = child(s, "book bar").AddComponent<BarDragInfo>();
		book = objectButton(books, "book", new Rect(1180, 600, 100, 100), InputHighlighterButton.DraggingType.Object);
		chair.bookBar = books.gameObject;
		chair.bookButton = book.GetComponent<MyButton>();
		item(book.GetComponent<ReorderableListBoxCollider>(), "page");

		// The same 120 px squares are used both as drop areas and as the points the test drags
		// through.
		faceRect = screenRect(chair.target.position);
		plateRect = screenRect(chair.plate.transform.position);
		ChildAnimationOnDragSpoon spoon = thing<ChildAnimationOnDragSpoon>(game, "spoon", new Vector3(-2, -1, 0));
		spoon.gameObject.AddComponent<AudioSource>();
		spoon.gameObject.AddComponent<DragGesture>().area = spoon.gameObject.AddComponent<DropAreaRect>();
		spoon.GetComponent<DropAreaRect>().rect = spoonRect = screenRect(spoon.transform.position);
		spoon.input = spoon.spoon = spoon.GetComponent<InputObject>();
		spoon.faceArea = thing<DropAreaRect>(game, "face", Vector3.zero);
		((DropAreaRect)spoon.faceArea).rect = faceRect;
		spoon.plateArea = thing<DropAreaRect>(game, "plate area", Vector3.zero);
		((DropAreaRect)spoon.plateArea).rect = plateRect;
		spoon.child = room.transform;
		spoon.dragCamera = mainCamera;
		spoon.foodMesh = thing<MeshRenderer>(spoon.gameObject, "food", spoon.transform.position);
		spoon.highChair = chair;

		ChildAnimationOnDragWater water = thing<ChildAnimationOnDragWater>(game, "glass", new Vector3(-2, 1, 0));
		chair.water = water;
		water.gameObject.AddComponent<DragGesture>().area = water.gameObject.AddComponent<DropAreaRect>();
		water.GetComponent<DropAreaRect>().rect = glassRect = screenRect(water.transform.position);
		water.input = water.water = water.GetComponent<InputObject>();
		water.babyArea = spoon.faceArea;
		water.child = room.transform;
		water.dragCamera = mainCamera;
		water.waterReference = water.waterMinimum = water.waterMaximum = water.transform;
		water.waterLevels = new[] { 0f, 0.5f, 1f };
		water.info = thing<ObjectViewerInfo>(water.gameObject, "water info", Vector3.zero);
		// The water feeds exactly 30 with no spread, so hunger goes from 50 to 80. The rattle
		// below adds 20 more, which brings it to 100.
		water.info.feedCenter = 30;
		water.info.feedHalfSize = 0;
		water.highChair = chair;
		water.dispatcher = game.AddComponent<AreaSelector>();

		ObjectViewer toys = objectButton(child(s, "toy bar").AddComponent<BarDragInfo>(), "toys", new Rect(14, 200, 100, 100), InputHighlighterButton.DraggingType.SlotAccessories);
		ObjectViewerInfo rattle = item(toys.GetComponent<ReorderableListBoxCollider>(), "rattle");
		rattle.feedCenter = 20;
		rattle.feedHalfSize = 0;
		FeedGame feed = rattle.gameObject.AddComponent<FeedGame>();
		feed.baby = room.transform;
		feed.highChairAction = chair;
		feed.objectViewerInfo = rattle;
		SlotPositioningGames tray = thing<SlotPositioningGames>(game, "tray", new Vector3(2, -0.5f, 0));
		tray.viewer = toys;
		tray.gameObject.AddComponent<AreaActionDispatcher>();
	}

	[Fact]
	public void J38_WaterAToyAndSpoonsFeedTheBabyInTheHighChairAndTheBookOpensAfter()
	{
		// helpHighChairDone is set in the data before the room is entered.
		enterRoom(true, 12, highChair, d => (d["objects"].data as ObjectsData).helpHighChairDone = true);
		toChair.act();
		Host.frames(30);
		// Once the way has played, the baby is expected to be parented to the chair's seat.
		Assert.Same(chair.target, room.transform.parent);
		Assert.Equal(50f, chair.hungry);

		drag(glassRect.center, faceRect.center);
		Assert.Equal(80f, chair.hungry);
		// Dispatching SlotAccessories on the tray takes the place of dropping the rattle on it.
		chair.transform.Find("tray").GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Assert.Equal(100f, chair.hungry);
		// A spoon that passes the plate but ends at (640, 650), away from the face, is expected to
		// count no spoon at all.
		drag(spoonRect.center, plateRect.center, new Vector2(640, 650));
		Assert.Equal(new[] { 0, 0 }, new[] { chair.spoons, chair.spoonsGiven });
		drag(spoonRect.center, plateRect.center, faceRect.center);
		drag(spoonRect.center, plateRect.center, faceRect.center);
		Assert.Equal(2, chair.spoons);
		// After two spoons, 40 frames are expected to bring the baby back to the scene, count one
		// recurrence and open the book.
		Host.frames(40);
		Assert.Same(scene.transform, room.transform.parent);
		Assert.Equal(1, objective.currentRecurrences);
		Assert.True(book.expanded);
	}
}

public class CrawlTests : MiniGameTest
{
	CrawlAction crawl;
	PlayAnimationUse toPad;
	ObjectiveCrawling objective;
	ObjectViewer book;
	TextBoxShower premiumBox;

	void pad(GameObject s)
	{
		CameraRotation rotation = cameraRotation();
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveCrawling>(manager, "crawling", true, 5);
		GameObject game = child(s, "crawl pad");
		toPad = useWay(game, rotation);
		toPad.objectiveCrawling = objective;
		premiumBox = toPad.box = child(s, "premium box").AddComponent<TextBoxShower>();
		premiumBox.gui = premiumBox.gameObject.AddComponent<GUITexture>();
		premiumBox.text = premiumBox.gameObject.AddComponent<MeshRenderer>();
		premiumBox.input = premiumBox.gameObject.AddComponent<InputObject>();
		premiumBox.gui.enabled = false;
		crawl = game.AddComponent<CrawlAction>();
		crawl.playAnimation = toPad;
		crawl.objective = objective;
		crawl.child = room.transform;
		crawl.targets = new[] { thing<Transform>(game, "start", new Vector3(-2, -1, 0)) };
		crawl.backTarget = s.transform;
		crawl.fadeCamera = game.AddComponent<FullscreenFade>();
		// Every wait of the crawl is set to 0.1 s, which keeps the whole run within the frame
		// counts of the tests.
		crawl.fadeTime = crawl.initialWait = crawl.firstFallingWaitTime = crawl.restartWait = crawl.waitAtEnd = 0.1f;
		crawl.bar = crawl.babyIndicator = crawl.timeIndicator = new Texture2D(64, 16, TextureFormat.RGBA32, false);
		crawl.anim = crawl.targets[0].gameObject.AddComponent<Animation>();
		crawl.animationName = "crawl";
		crawl.anim.AddClip(Host.animationClip("crawl", 3f), "crawl");
		// The first fall comes after exactly 1 s. The next wait is fixed at 10 s, which is longer
		// than the frames the run plays, and one or two falls are allowed.
		crawl.minimumInitialWaitForFalling = crawl.maximumInitialWaitForFalling = 1;
		crawl.minimumWaitForFalling = crawl.maximumWaitForFalling = 10;
		crawl.minimumFallings = 1;
		crawl.maximumFallings = 2;
		crawl.objectsDataString = "objects";
		crawl.action = game.AddComponent<CrawlDragAction>();
		// sendPing is set on the game's DragGesture, which also serves as the crawl's input.
		game.GetComponent<DragGesture>().sendPing = true;
		crawl.input = game.GetComponent<DragGesture>();
		crawl.inputs = new[] { game.GetComponent<InputObject>() };
		crawl.helpAction = game.AddComponent<HelpAction>();
		crawl.slides = game.AddComponent<HelpSlides>();
		BarDragInfo books = child(s, "book bar").AddComponent<BarDragInfo>();
		book = objectButton(books, "book", new Rect(1180, 600, 100, 100), InputHighlighterButton.DraggingType.Object);
		item(book.GetComponent<ReorderableListBoxCollider>(), "page");
		crawl.bookBar = books.gameObject;
		crawl.bookButton = book.GetComponent<MyButton>();
	}

	// The baby taken to the pad; it crawls, falls, is helped up with a drag, reaches the end and is back in bed.
	void run()
	{
		toPad.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(40);
		Assert.Same(crawl.targets[0], room.transform.parent);
		// The baby is still expected to be down 30 frames later, so it stays down until the drag
		// helps it up.
		Assert.True(baby.state.crawlingDown);
		Host.frames(30);
		Assert.True(baby.state.crawlingDown);
		// The drag goes upward on the screen, from y 200 to y 400.
		drag(new Vector2(640, 200), new Vector2(640, 400));
		Host.frames(60);
		Assert.Same(scene.transform, room.transform.parent);
	}

	[Fact]
	public void J39_TheBabyCrawlsFallsIsHelpedUpAndTheRunsCountUpToTheFreeOnes()
	{
		enterRoom(true, 12, pad, d => (d["objects"].data as ObjectsData).helpCrawlDone = true);
		run();
		Assert.Equal(1, objective.timesInTheDay);
		Assert.True(book.expanded);
		back();
		Host.frames(20);
		run();
		// After the second run, the objective is expected to be done and its 5 coins paid.
		Assert.True(objective.done);
		Assert.Equal(5, coins);
		// A third try is expected to show the premium box and to leave the baby in the scene.
		toPad.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(20);
		Assert.True(premiumBox.gui.enabled);
		Assert.Same(scene.transform, room.transform.parent);
	}

	// The crawl's help slide, shown on the first run, closed with a tap anywhere.
	void slide(GameObject s)
	{
		pad(s);
		crawl.slides.crawl = crawl;
		crawl.slides.slides = new[] { "slides/crawl" };
		// The slides camera is registered as a prefab, with a plane that carries Reference 20.
		crawl.slides.slidesCamera = Host.prefab("slidesCamera", c =>
		{
			c.AddComponent<Camera>();
			GameObject plane = child(c, "plane");
			plane.AddComponent<Reference>().reference = 20;
			plane.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		}).GetComponent<Camera>();
		GameObject next = child(crawl.slides.gameObject, "next");
		next.AddComponent<NextSlide>();
		next.AddComponent<TouchGesture>();
		crawl.slides.inputs = new[] { next.GetComponent<InputObject>() };
		// The next-slide input starts disabled.
		next.GetComponent<InputObject>().enabled = false;
	}

	[Fact]
	public void J39_TheCrawlStartsFromTheBeginningAfterTheHelpSlide()
	{
		enterRoom(true, 12, slide);
		toPad.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		// 150 frames leave time for the way and the slide. The tap then clears terminateSlides,
		// and the crawl clip is expected to be back near its start.
		Host.frames(150);
		Assert.True(crawl.terminateSlides);
		tap(new Vector2(640, 360));
		Host.frames(30);
		Assert.False(crawl.terminateSlides);
		Assert.True(crawl.anim["crawl"].normalizedTime < 0.1f);
	}
}

public class CarTests : MiniGameTest
{
	CarAction track;
	ObjectiveCar objective;
	Rect padRect;
	Camera padCamera;

	// A pad whose stick the clip tilts from -30 to 30 degrees; its knob stands out towards the pads' camera.
	CarPad pad(GameObject parent, string name, Vector3 position, CarPad.Orientation orientation)
	{
		CarPad p = thing<CarPad>(parent, name, position);
		p.viewCamera = padCamera;
		p.orientation = orientation;
		p.center = child(p.gameObject, "stick").transform;
		// The knob sits one unit along Vector3.back, which is towards the pad camera placed at z
		// -5.
		p.dragCollider = thing<BoxCollider>(p.center.gameObject, "knob", position + Vector3.back);
		p.animationPad = p.gameObject.AddComponent<Animation>();
		p.animationPad.clip = Host.animationClip(name + " tilt", 1f);
		// The vertical pad animates localEulerAngles.x and the horizontal pad animates y. The
		// curve runs from 30 to -30 over the clip's 1 s.
		p.animationPad.clip.SetCurve("stick", typeof(Transform), orientation == CarPad.Orientation.Vertical ? "localEulerAngles.x" : "localEulerAngles.y", AnimationCurve.Linear(0, 30, 1, -30));
		p.area = thing<DropAreaRect>(p.gameObject, "pad area", position);
		((DropAreaRect)p.area).rect = screenRect(position, 100, padCamera);
		return p;
	}

	void carTrack(GameObject s)
	{
		// The prefabs are registered under the names that Resources.Load and car.car use below.
		Host.prefab("coin", c => { c.AddComponent<Coin>(); c.AddComponent<BoxCollider>().isTrigger = true; });
		Host.prefab("cars/red", c =>
		{
			CarInGame car = c.AddComponent<CarInGame>();
			car.rigidBody = c.AddComponent<Rigidbody>();
			// Every reference point of the car is its root transform. Only the bumper, 0.5 units
			// ahead, gives the radii a length.
			car.forwardReference = car.wheelReference = car.wheelCenter = car.centerOfMass = car.babyPosition = car.cameraPosition = c.transform;
			car.wheelRadiusRef = car.carRadiusRef = child(c, "bumper").transform;
			car.wheelRadiusRef.localPosition = new Vector3(0, 0, 0.5f);
			car.maxForce = 100;
		});
		CameraRotation rotation = cameraRotation();
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveCar>(manager, "car", true, 7);
		objective.numberOfRunsToCompleteObjective = 1;
		GameObject game = child(s, "car track");
		PlayAnimation toTrack = way(s, game, rotation);
		track = game.AddComponent<CarAction>();
		track.playAnimation = toTrack;
		track.objective = objective;
		track.camera = mainCamera;
		track.child = room.transform;
		track.backTarget = s.transform;
		track.startPoint = thing<Transform>(game, "start", new Vector3(0, -20, 0));
		// The only coin place is 3 units ahead of the start point along z.
		track.coinPlaces = new[] { thing<Transform>(game, "coin place", new Vector3(0, -20, 3)) };
		track.coin = Resources.Load<GameObject>("coin");
		track.totalCoins = 1;
		track.fadeCamera = game.AddComponent<FullscreenFade>();
		track.fadeTime = track.initialWait = track.waitAtEnd = track.waitForCoins = 0.1f;
		track.coinMonitor = monitor(s, "coin monitor");
		padCamera = thing<Camera>(s, "pad camera", new Vector3(0, 0, -5));
		track.verticalPad = pad(s, "throttle", new Vector3(2, -1, 0), CarPad.Orientation.Vertical);
		track.horizontalPad = pad(s, "steering", new Vector3(-2, -1, 0), CarPad.Orientation.Horizontal);
		padRect = ((DropAreaRect)track.verticalPad.area).rect;

		ObjectViewer games = gamesBar(s);
		Car car = item(games.GetComponent<ReorderableListBoxCollider>(), "red car").gameObject.AddComponent<Car>();
		car.playAnimation = toTrack;
		car.carAction = track;
		car.car = "cars/red";
	}

	[Fact]
	public void J40_ThePadDrivesTheCarToItsCoinAndTheRunCounts()
	{
		enterRoom(true, 12, carTrack, d => (d["objects"].data as ObjectsData).helpCarDone = true);
		// Before any touch, the throttle is expected to sit at 0.5.
		Assert.Equal(0.5f, track.verticalPad.value);
		gameSlot.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Host.frames(30);
		CarInGame car = Object.FindObjectOfType<CarInGame>();
		Assert.Same(car.transform, mainCamera.transform.parent);
		Host.frames(10);
		// The start point is at z 0, and to two decimals the car is expected not to have moved
		// yet.
		Assert.Equal(0f, car.transform.position.z, 2);

		Host.touch(0, TouchPhase.Began, padRect.center);
		Host.frame();
		// The finger is moved 15, 30 and then 45 px up from the pad's centre. This is expected to
		// raise the value above 0.5 and carry the car past z 1.
		foreach (float up in new[] { 15f, 30f, 45f })
		{
			Host.touch(0, TouchPhase.Moved, padRect.center + Vector2.up * up);
			Host.frame();
		}
		Host.frames(20);
		Assert.True(track.verticalPad.value > 0.5f);
		Assert.True(car.transform.position.z > 1);
		Host.frames(40);
		Host.touch(0, TouchPhase.Ended, padRect.center + Vector2.up * 45);
		Host.frames(40);
		Assert.Equal(1, objective.timesInTheDay);
		// The objective's 7 coins plus the one coin on the track give 8.
		Assert.Equal(7 + 1, coins);
		Assert.Same(scene.transform, room.transform.parent);
	}
}

public class RockingChairTests : MiniGameTest
{
	RockingChairAction rocking;
	Objective objective;

	void chair(GameObject s)
	{
		Host.prefab("chairs/wood", c =>
		{
			RockingChairInGame chair = c.AddComponent<RockingChairInGame>();
			chair.babyPosition = child(c, "seat").transform;
			chair.rockingAnimation = c.AddComponent<Animation>();
			chair.rockingAnimation.clip = Host.animationClip("rock", 1f);
			// The clip swings the seat from -20 to 20 degrees about x.
			chair.rockingAnimation.clip.SetCurve("seat", typeof(Transform), "localEulerAngles.x", AnimationCurve.Linear(0, -20, 1, 20));
			chair.coins = new[] { child(c, "coin 1").AddComponent<RockingChairCoin>(), child(c, "coin 2").AddComponent<RockingChairCoin>() };
			foreach (RockingChairCoin coin in chair.coins) { coin.front = true; coin.coinPosition = 0.8f; }
		});
		CameraRotation rotation = cameraRotation();
		objective = objective<ObjectiveSimple>(objectiveManager(s), "rocking");
		GameObject game = child(s, "rocking corner");
		rocking = game.AddComponent<RockingChairAction>();
		rocking.playAnimation = way(s, game, rotation);
		rocking.objective = objective;
		rocking.child = room.transform;
		rocking.targetPosition = thing<Transform>(game, "chair place", new Vector3(3, 0, 0));
		rocking.fadeCamera = game.AddComponent<FullscreenFade>();
		rocking.fadeTime = 0.1f;
		rocking.coinsStartTime = 0.5f;
		// With the min and max values equal, the coin waits and durations are fixed rather than
		// random.
		rocking.coinsWaitTimeMin = rocking.coinsWaitTimeMax = 0.2f;
		rocking.coinsDurationTimeMin = rocking.coinsDurationTimeMax = 1f;
		rocking.endAfter = 0.5f;
		rocking.accelerationLimit = 1;
		rocking.globalSpeedLimit = 2;
		rocking.coinMonitor = monitor(s, "coin monitor");
		rocking.coinSound = game.AddComponent<AudioSource>();
		ObjectViewer games = gamesBar(s);
		RockingChair wood = item(games.GetComponent<ReorderableListBoxCollider>(), "wooden chair").gameObject.AddComponent<RockingChair>();
		wood.playAnimation = rocking.playAnimation;
		wood.rockingChairAction = rocking;
		wood.rockingChair = "chairs/wood";
	}

	[Fact]
	public void J43_TiltingThePhoneRocksTheChairForItsCoinsAndTheGameEndsByItself()
	{
		enterRoom(true, 12, chair);
		// The phone is held upright at the start. No coin is expected until the tilt at x -1 is
		// applied, after which one coin is expected.
		Host.acceleration(new Vector3(0, -1, 0));
		gameSlot.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Host.frames(25);
		Assert.True(baby.state.rocking);
		Host.frames(45);
		Assert.Equal(0, rocking.coinMonitor.extraPoints);
		Host.acceleration(new Vector3(-1, -1, 0));
		Host.frames(30);
		Assert.Equal(1, rocking.coinMonitor.extraPoints);
		Host.frames(60);
		Assert.False(baby.state.rocking);
		Assert.Same(scene.transform, room.transform.parent);
		// The single coin caught during the rock is expected to be the only coin added to the
		// data.
		Assert.Equal(1, coins);
	}
}

public class WalkerTests : MiniGameTest
{
	WalkerAction walk;
	ObjectiveWalker objective;
	Transform track;

	void walkerTrack(GameObject s)
	{
		Host.prefab("coin", c => { c.AddComponent<Coin>(); c.AddComponent<BoxCollider>().isTrigger = true; });
		Host.prefab("obstacles/box", o =>
		{
			o.AddComponent<BoxCollider>();
			o.AddComponent<DraggableObject>();
			o.AddComponent<DragGesture>().area = o.AddComponent<DropAreaCollider>();
		});
		Host.prefab("walkers/blue", w =>
		{
			w.AddComponent<BoxCollider>().isTrigger = true;
			w.AddComponent<AudioSource>();
			WalkerInGame walker = w.AddComponent<WalkerInGame>();
			walker.enabled = false;
			walker.coinSound = walker.hitSound = w.GetComponent<AudioSource>();
			walker.babyPosition = child(w, "seat").transform;
			walker.baseElement = child(w, "frame").transform;
			// Equal speeds and no random speed-ups keep the walker at a steady 0.2.
			walker.normalSpeed = walker.higherSpeed = 0.2f;
			walker.acceleration = 1;
			walker.numOfRandomSpeedUps = 0;
			walker.firstWaitOnHit = walker.secondWaitOnHit = walker.backOnHitTime = 0.2f;
			walker.backVector = new Vector3(0, 0, -0.2f);
			walker.cameraAnimationLength = walker.cameraEndTime = 0.2f;
			walker.cameraPosition = child(w, "eyes").transform;
			walker.cameraPosition.localPosition = new Vector3(0, 4, -4);
			walker.cameraPosition.localRotation = Quaternion.Euler(35, 0, 0);
			walker.fixRotation = walker.cameraPosition.gameObject.AddComponent<FixRotation>();
			walker.fixRotation.tracked = w.transform;
			walker.cameraEnd = walker.cameraPosition;
		});
		ObjectiveManager manager = objectiveManager(s);
		objective = objective<ObjectiveWalker>(manager, "walker", true, 5);
		objective.numberOfRunsToCompleteObjective = 1;
		GameObject game = child(s, "walker track");
		// The track is placed 20 units below the room. Coin and obstacle places are given relative
		// to it.
		game.transform.position = new Vector3(0, -20, 0);
		PlayAnimation toTrack = way(s, game, cameraRotation());
		walk = game.AddComponent<WalkerAction>();
		walk.playAnimation = toTrack;
		walk.objective = objective;
		walk.camera = mainCamera;
		walk.child = room.transform;
		walk.backTarget = s.transform;
		walk.targets = new[] { s.transform };
		walk.fadeCamera = game.AddComponent<FullscreenFade>();
		walk.fadeTime = walk.initialWait = walk.waitAtEnd = walk.waitEnding = 0.1f;
		walk.objectsDataString = "objects";
		walk.helpAction = game.AddComponent<HelpAction>();
		walk.slides = game.AddComponent<HelpSlides>();
		// The path's clip carries the walker 20 units along the track.
		track = child(game, "path 1").transform;
		walk.paths = new[] { track };
		walk.path = game.AddComponent<Animation>();
		walk.path.clip = Host.animationClip("path 1", 1f);
		// The curve moves "path 1" from z 0 to z 20 over the clip's 1 s.
		walk.path.clip.SetCurve("path 1", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, 1, 20));
		walk.path.AddClip(walk.path.clip, walk.path.clip.name);
		walk.coinsForPaths = new[] { child(game, "coins 1").transform };
		// The coins are placed at z 4 and z 14 along the track.
		thing<Transform>(walk.coinsForPaths[0].gameObject, "coin at 4", game.transform.position + new Vector3(0, 0, 4));
		thing<Transform>(walk.coinsForPaths[0].gameObject, "coin at 14", game.transform.position + new Vector3(0, 0, 14));
		walk.coin = Resources.Load<GameObject>("coin");
		walk.obstaclesForPaths = new[] { child(game, "obstacles 1").transform };
		// One obstacle place is on the path at z 8. The other is 4 units aside at z 11, and
		// obstacleNumbers of 2 fills both.
		thing<Transform>(walk.obstaclesForPaths[0].gameObject, "on the path", game.transform.position + new Vector3(0, 0, 8));
		thing<Transform>(walk.obstaclesForPaths[0].gameObject, "aside", game.transform.position + new Vector3(4, 0, 11));
		walk.obstacles = new[] { "obstacles/box" };
		walk.obstacleNumbers = new[] { 2 };
		walk.draggableObjectManager = child(game, "floor").AddComponent<DraggableObjectManager>();
		walk.draggableObjectManager.boxCollider = walk.draggableObjectManager.gameObject.AddComponent<BoxCollider>();
		// The floor collider is 20 wide, 60 long and almost flat. It serves as the area the
		// obstacles are dragged over.
		walk.draggableObjectManager.boxCollider.size = new Vector3(20, 0.01f, 60);
		walk.coinMonitor = monitor(s, "coin monitor");
		BarDragInfo books = child(s, "book bar").AddComponent<BarDragInfo>();
		walk.book = objectButton(books, "book", new Rect(1180, 600, 100, 100), InputHighlighterButton.DraggingType.Object);
		item(walk.book.GetComponent<ReorderableListBoxCollider>(), "page");
		walk.bookBar = books.gameObject;
		walk.bookButton = walk.book.GetComponent<MyButton>();

		ObjectViewer games = gamesBar(s);
		Walker walker = item(games.GetComponent<ReorderableListBoxCollider>(), "blue walker").gameObject.AddComponent<Walker>();
		walker.playAnimation = toTrack;
		walker.walkerAction = walk;
		walker.walker = "walkers/blue";
	}

	[Fact]
	public void J42_FewerObstaclesThanPlacesFillOnlySomePlaces()
	{
		// With a single obstacle for two places, one place is expected to stay empty, while both
		// coins are still placed.
		enterRoom(true, 12, s => { walkerTrack(s); walk.obstacleNumbers = new[] { 1 }; });
		gameSlot.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Host.frames(30);
		Assert.Single(walk.draggableObjectManager.objects);
		Assert.Equal(2, Object.FindObjectsOfType<Coin>().Length);
	}

	[Fact]
	public void J42_AnObstacleStopsTheWalkerUntilItIsDraggedAsideThenItReachesTheEndWithItsCoins()
	{
		enterRoom(true, 12, walkerTrack);
		gameSlot.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Host.frames(30);
		WalkerInGame walker = Object.FindObjectOfType<WalkerInGame>();
		Assert.Same(walker.babyPosition, room.transform.parent);
		Host.frames(60);
		// The obstacle with the lowest x is the one on the path, at x 0 against the other at x 4.
		DraggableObject blocking = walk.draggableObjectManager.objects.OrderBy(o => o.transform.position.x).First();
		float stopped = track.localPosition.z;
		// The walker is expected to stop between z 5 and z 8, short of the obstacle at z 8, and to
		// stay there.
		Assert.InRange(stopped, 5, 8);
		Host.frames(30);
		Assert.Equal(stopped, track.localPosition.z);

		Vector3 from = blocking.transform.position;
		// Dragging the obstacle onto the walker is expected to leave it where it was.
		drag(onScreen(from), onScreen(walker.transform.position));
		Assert.Equal(from, blocking.transform.position);
		// A drag 4 units towards -x is expected to move the obstacle past x -2 and free the path.
		drag(onScreen(from), onScreen(from + new Vector3(-4, 0, 0)));
		Assert.True(blocking.transform.position.x < -2);
		Host.frames(150);
		Assert.Equal(1, objective.timesInTheDay);
		Assert.Equal(5 + 1, coins);
		Assert.Same(scene.transform, room.transform.parent);
		Assert.True(walk.book.expanded);
	}
}

public class CarpetTests : MiniGameTest
{
	CarpetAction carpet;
	PlayAnimationUse toCarpet;
	ObjectViewer toys;
	SlotPositioning[] places = new SlotPositioning[2];

	void carpetCorner(GameObject s)
	{
		ObjectiveManager manager = objectiveManager(s);
		GameObject game = child(s, "carpet");
		toCarpet = useWay(game, cameraRotation());
		carpet = game.AddComponent<CarpetAction>();
		carpet.playAnimation = toCarpet;
		carpet.child = room.transform;
		carpet.backTarget = s.transform;
		carpet.target = carpet.centralTarget = thing<Transform>(game, "middle", new Vector3(0, -1.5f, 0));
		carpet.fadeCamera = game.AddComponent<FullscreenFade>();
		carpet.fadeTime = carpet.waitAtEnd = carpet.waitForWalking = carpet.waitForDrags = 0.1f;
		carpet.helpAction = game.AddComponent<HelpAction>();
		carpet.slides = game.AddComponent<HelpSlides>();
		carpet.objectsDataString = "objects";
		carpet.coinMonitor = monitor(s, "coin monitor");

		BarDragInfo bar = child(s, "toy bar").AddComponent<BarDragInfo>();
		// The toys bar button covers Rect(14, 400, 100, 100), so the drags start from its centre
		// at (64, 450).
		toys = objectButton(bar, "toys", new Rect(14, 400, 100, 100), InputHighlighterButton.DraggingType.SlotRoom, SlotObject.Property.Pavimento);
		room.gamesObjects = toys.GetComponent<ReorderableListBoxCollider>();
		carpet.exclusiveShower = toys;
		carpet.showerBar = bar;
		carpet.objectsReference = toys.transform;
		carpet.inputs = toys.GetComponents<InputObject>();
		GameObject areas = child(s, "carpet places");
		bar.dropArea = areas.AddComponent<DropAreaCollection>();
		areas.AddComponent<ObjectOwnerCollection>().collection = toys.gameObject.AddComponent<ObjectCollection>();
		carpet.games = places;
		carpet.showCoins = new Objective[2];
		carpet.coins = new GameObject[2];
		// There are three toys, but the loop skips the place, coin and objective for the kite, so
		// only the ball and the drum fill the two carpet places.
		string[] names = { "ball", "drum", "kite" };
		for (int i = 0; i < names.Length; i++)
		{
			Host.prefab(names[i], t => t.AddComponent<BoxCollider>());
			ObjectViewerInfo info = item(toys.GetComponent<ReorderableListBoxCollider>(), names[i]);
			info.worksWithExclusiveMode = true;
			CarpetObject toy = info.gameObject.AddComponent<CarpetObject>();
			toy.info = info;
			toy.distanceRatio = 0.6f;
			toy.animationTimes = 1;
			toy.animationCorrection = 0;
			// The ball's place is at x -1.5 and the others are at x 2.5. The baby's target for
			// each toy is one unit towards the camera.
			Vector3 where = new Vector3(i == 0 ? -1.5f : 2.5f, -1.5f, 0);
			toy.parentBabyTarget = toy.defaultBabyTarget = thing<Transform>(game, names[i] + " play", where + Vector3.back);
			toy.referenceCoin = child(game, names[i] + " coin").AddComponent<CollectCoin>();
			toy.referenceCoin.defaultCoins = carpet.coinMonitor;
			toy.referenceCoin.defaultPoints = child(s, names[i] + " points").AddComponent<TextMonitor>();
			if (i == 2)
				continue;
			places[i] = slot(areas, names[i] + " place", where, toys, SlotObject.Property.Pavimento);
			places[i].extraReceivers = new[] { game };
			toy.gameTarget = places[i].transform;
			carpet.coins[i] = toy.referenceCoin.gameObject;
			carpet.showCoins[i] = toy.referenceCoin.setupObjective = objective<ObjectiveSimple>(manager, names[i] + " on the carpet");
		}
	}

	[Fact]
	public void J41_ToysDroppedOnTheCarpetAreWalkedToAndPlayedWithThenTheBabyGoesBack()
	{
		enterRoom(true, 12, carpetCorner, d =>
		{
			(d["objects"].data as ObjectsData).owned["ball"] = 1;
			(d["objects"].data as ObjectsData).owned["drum"] = 1;
			(d["objects"].data as ObjectsData).helpCarpetDone = true;
		});
		toCarpet.GetComponent<AreaActionDispatcher>().dispatchAction(InputHighlighterButton.DraggingType.Use);
		Host.frames(30);
		Assert.Same(carpet.target, room.transform.parent);
		foreach (SlotPositioning place in places)
		{
			// The first word of a place's name is its toy's name: "ball place" gives "ball".
			choose(toys, place.name.Split(' ')[0]);
			Vector2 end = mainCamera.WorldToScreenPoint(place.transform.position);
			drag(new Vector2(64, 450), end);
		}
		bool walked = false;
		// Up to 600 frames run, and walked records whether the baby was seen walking in any of
		// them.
		for (int i = 0; i < 600; i++, Host.frame())
			walked |= baby.state.walking;
		Assert.True(walked);
		// Each of the two placed toys is expected to add one coin.
		Assert.Equal(2, coins);
		Assert.Same(scene.transform, room.transform.parent);
	}
}
