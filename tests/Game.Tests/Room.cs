/*
 * Builds the room scene "stanzetta" for tests and brings a game into it. enterRoom writes a save
 * with an account and the baby's sex, resets the host, registers the prefabs through babyPrefab
 * and registers the room scene with build as its builder. It then starts a splash that swaps to
 * the room. build fills the protected fields that tests read, pins the room's fake clock to one
 * hour, and calls extra last. The other helpers give tests catalogue viewers, slots, objectives
 * and the nursery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Builders;
using Part = CharacterManageDresses.BodyPart;

// The room scene "stanzetta" as the engine loads it after a first scene: the baby prefab (a Character with its
// modifiers: the state that picks its clips, the generated child with its hair and textures, the dresses, the
// body with its clips and a deformation), and the room's GenerateChildren with its textures, lights, sex objects,
// catalogue lists and quilt. Each area's tests add what their job needs through extra.
public abstract class RoomTest : GameTest
{
	protected SwapScene scene;
	protected GUIInfo info;
	protected GenerateChildren room;
	protected Renderer wall, floor;
	protected Light sun, lamp;
	protected Camera mainCamera;
	protected GameObject boyToy, girlToy;
	/// <summary>
	/// Items by index, filled by item and by build's base dresses. A later entry with the same
	/// index replaces the earlier one, and each test class gets a fresh dictionary.
	/// </summary>
	protected Dictionary<string, ObjectViewerInfo> catalogue = new Dictionary<string, ObjectViewerInfo>();

	/// <summary>
	/// Looked up among the room's children on every read, so these follow whatever baby the room
	/// holds at that moment and are null while it holds none.
	/// </summary>
	protected Character child { get { return room.GetComponentInChildren<Character>(); } }
	protected CharacterBase baby { get { return room.GetComponentInChildren<CharacterBase>(); } }
	protected Animation body { get { return child.animationBaby; } }
	/// <summary>
	/// Read fresh from the scene manager's current scene, so after a scene swap it gives the new
	/// scene's Data.
	/// </summary>
	protected Data data { get { return MySceneManager.getCurrent().data; } }

	/// <summary>
	/// Clip names given to both the body and the hair model; the animation choices and the tests
	/// refer to the clips by these names.
	/// </summary>
	protected static readonly string[] clips = { "idle1", "idle2", "cry", "sleep", "touched", "crawl", "walk" };

	static T part<T>(GameObject parent, string name) where T : Component { return child(parent, name).AddComponent<T>(); }

	/// <summary>
	/// Every modifier is set to Everywhere, so none is limited to one environment unless a test
	/// changes it on the prefab, as the nursery test does.
	/// </summary>
	static T modifier<T>(GameObject go) where T : CharacterModifier
	{
		T m = go.AddComponent<T>();
		m.environment = Character.Environment.Everywhere;
		return m;
	}

	/// <summary>
	/// The AnimationBoolean sits on its own child named name, and set picks which of its flags must
	/// be True.
	/// </summary>
	static AnimationBoolean condition(GameObject parent, string name, Action<AnimationBoolean> set)
	{
		AnimationBoolean b = part<AnimationBoolean>(parent, name);
		set(b);
		return b;
	}

	// A choice of the baby's clips: this one, looping, while the condition holds, else the next choice.
	static CharacterComplexAnimationSelect select(GameObject animations, string name, string clip, Action<AnimationBoolean> when)
	{
		// Each choice makes two children: name + " choice" for the choice and name for its
		// condition.
		CharacterComplexAnimationSelect choice = part<CharacterComplexAnimationSelect>(animations, name + " choice");
		choice.playFirst = condition(animations, name, when);
		choice.firstAnimationString = clip;
		choice.loop = true;
		return choice;
	}

	// An animated model: its clips, a second long each, and a renderer with its own material.
	static Animation model(GameObject go, params string[] names)
	{
		Animation a = go.AddComponent<Animation>();
		// "base" is the default clip, and the named clips are added beside it. Each clip lasts one
		// second.
		a.clip = Host.animationClip("base", 1f);
		foreach (string n in names) a.AddClip(Host.animationClip(n, 1f), n);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return a;
	}

	// A dress: its model follows the baby's clips, on the parts it covers; one on the hair's layer hides the hair.
	static void dressPrefab(string name, CharacterManageDresses.DressPart dressPart, Part hides, int hairLayer = -1)
	{
		Host.prefab("dresses/" + name, d =>
		{
			CharacterDress dress = d.AddComponent<CharacterDress>();
			dress.dressParts = new[] { dressPart };
			dress.hideParts = new[] { hides };
			dress.getChild = true;
			dress.hideHairLayer = hairLayer;
			// model gets no clip names here, so a dress model has only its "base" clip.
			model(child(d, "model"));
		});
	}

	/// <summary>
	/// Registers the prefabs dresses/shirt, tshirt, pants, cap, hair and baby. hair must come
	/// before baby because the baby's builder loads it through Resources. Tests that reset the host
	/// call this again before entering a scene.
	/// </summary>
	protected static void babyPrefab()
	{
		// shirt and tshirt both cover Trunk, so one replaces the other; DressTests rely on this.
		dressPrefab("shirt", CharacterManageDresses.DressPart.Trunk, Part.Upper);
		dressPrefab("tshirt", CharacterManageDresses.DressPart.Trunk, Part.Upper);
		dressPrefab("pants", CharacterManageDresses.DressPart.Legs, Part.Lower);
		// The cap covers Hat, hides Hips and sits on hair layer 0. It is the only dress with a
		// layer other than -1, so it is the one that hides the hair.
		dressPrefab("cap", CharacterManageDresses.DressPart.Hat, Part.Hips, 0);
		Host.prefab("hair", h => { model(h, clips); part<MeshRenderer>(h, "hair").sharedMaterial = new Material(); h.AddComponent<CharacterHideWithLayer>(); });
		Host.prefab("baby", b =>
		{
			Character character = b.AddComponent<Character>();
			GameObject bodyObject = child(b, "body");
			character.animationBaby = model(bodyObject, clips);
			character.animationBaby.AddClip(Host.animationClip("belly", 1f), "belly");
			// Walking: each step of the clip carries the hips half a unit ahead, and the walk cycle moves the body on.
			SimpleWalkCycle walkCycle = b.AddComponent<SimpleWalkCycle>();
			walkCycle.child = b;
			walkCycle.animation = character.animationBaby;
			walkCycle.baseJoint = bodyObject.transform;
			walkCycle.mainJoint = child(bodyObject, "hips").transform;
			walkCycle.dynamicCollider = child(b, "walk collider");
			// The hips' local z goes linearly from 0 to 0.5 over the one-second walk clip. J22
			// reads this 0.5 back as the distance a walk carries the baby.
			character.animationBaby["walk"].clip.SetCurve("hips", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, 1, 0.5f));
			bodyObject.AddComponent<RouteStopAnimation>().character = character;
			part<BabyRig>(bodyObject, "rig");
			bodyObject.AddComponent<SphereCollider>();
			bodyObject.AddComponent<TouchGesture>().area = bodyObject.AddComponent<DropAreaCollider>();
			bodyObject.AddComponent<BabyTouched>();
			GameObject hugView = child(b, "hug view");
			// The hug view is half a unit up and 2 units back from the baby. Its Reference 5 is
			// the one that hugArea names as referenceEnding.
			hugView.transform.localPosition = new Vector3(0, 0.5f, -2);
			hugView.AddComponent<Reference>().reference = 5;
			GameObject spoon = child(b, "spoon");
			Animation spoonAnimation = spoon.AddComponent<Animation>();
			spoonAnimation.clip = Host.animationClip("medicine", 1f);
			// The spoon's clip holds its last pose. The spoon starts inactive, and the hug view's
			// Reference 7 points at it.
			spoonAnimation.clip.wrapMode = WrapMode.ClampForever;
			spoon.SetActive(false);
			Reference spoonReference = hugView.AddComponent<Reference>();
			spoonReference.reference = 7;
			spoonReference.referenced = spoon.transform;
			// Shadows are changed on the body's renderer only, the one that model added.
			b.AddComponent<ChangeShadows>().renderers = new[] { bodyObject.GetComponent<Renderer>() };
			b.AddComponent<DiaperHide>().diaper = child(bodyObject, "diaper model");
			GameObject diaper = child(b, "diaper");
			diaper.AddComponent<SphereCollider>();
			diaper.AddComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.Observe };
			diaper.AddComponent<DiaperCheck>();
			diaper.AddComponent<AreaActionDispatcher>();
			diaper.AddComponent<Reference>().reference = 11;
			// The mouth, where the pacifier goes (Reference 3).
			GameObject mouth = child(b, "mouth");
			mouth.AddComponent<Reference>().reference = 3;
			mouth.AddComponent<BoxCollider>();
			mouth.AddComponent<SlotPositioning>();
			GameObject bottle = child(b, "bottle");
			bottle.AddComponent<MilkReference>();
			bottle.AddComponent<Animation>().AddClip(Host.animationClip("Take 001", 1f), "Take 001");
			bottle.SetActive(false);
			modifier<CharacterAddModel>(b).model = character.animationBaby;

			// The deformator knows one deformation, "belly", which is the name of the extra clip
			// above. J22 saves 0.3 as the first deformation and expects getDeform("belly") to
			// return it.
			character.deformator = modifier<CharacterDeformations>(b);
			character.deformator.deformations = new[] { "belly" };

			CharacterBase state = modifier<CharacterBase>(b);
			state.nurseryMovements = modifier<CharacterNurseryMovements>(b);
			// The day runs from 7 h to 20 h, in seconds 25200 to 72000. Tests at hour 22 see the
			// baby asleep, and tests at hour 12 see it awake.
			state.startDay = 7 * 3600;
			state.stopDay = 20 * 3600;
			GameObject animations = child(b, "animations");
			// The choices are tried in order. First walk while walking, else cry while crying,
			// else sleep while sleeping, else the growth event. The growth event plays "touched"
			// on a touch, the looping crawl once the "crawls" event applies, and otherwise the
			// idle list of idle1 and idle2.
			CharacterComplexAnimationSelect walking = select(animations, "walking", "walk", c => c.walking = AnimationBoolean.BooleanValue.True);
			CharacterComplexAnimationSelect crying = select(animations, "crying", "cry", c => c.crying = AnimationBoolean.BooleanValue.True);
			walking.secondAnimation = crying;
			CharacterComplexAnimationSelect sleeping = select(animations, "sleeping", "sleep", c => c.sleeping = AnimationBoolean.BooleanValue.True);
			crying.secondAnimation = sleeping;
			CharacterComplexAnimationGrowthEvent growth = part<CharacterComplexAnimationGrowthEvent>(animations, "growth");
			sleeping.secondAnimation = growth;
			growth.doTransition = condition(animations, "touched", c => c.touched = AnimationBoolean.BooleanValue.True);
			growth.transition = part<CharacterComplexAnimationSequence>(animations, "touch");
			((CharacterComplexAnimationSequence)growth.transition).animationStrings = new[] { "touched" };
			CharacterComplexAnimationList idle = part<CharacterComplexAnimationList>(animations, "idle");
			growth.baseAnimation = idle;
			growth.eventList = new[] { "crawls" };
			growth.animationList = new[] { part<CharacterComplexAnimationSequence>(animations, "crawl") };
			((CharacterComplexAnimationSequence)growth.animationList[0]).animationStrings = new[] { "crawl" };
			growth.animationList[0].loop = true;
			idle.animationStrings = new[] { "idle1", "idle2" };
			idle.changeFactor = 1;
			idle.loop = true;
			// The chain starts from walking; every other choice is reached through a
			// secondAnimation link.
			state.baseAnimation = walking;

			CharacterGenerateChild generated = modifier<CharacterGenerateChild>(b);
			generated.priority = 2;
			generated.deformator = character.deformator;
			generated.whiteTexture = "skin/white";
			generated.brownTexture = "skin/brown";
			generated.blackTexture = "skin/black";
			// Each {0} is filled with a number. J22 expects eyeNumber 3 to give "eyes/4" and
			// hairNumber 4 to give "hair/boy4".
			generated.eyes = "eyes/{0}";
			generated.maleHairs = "hair/boy{0}";
			generated.femaleHairs = "hair/girl{0}";
			CharacterMaterialReferenceFromModel skin = b.AddComponent<CharacterMaterialReferenceFromModel>();
			skin.materialRenderer = bodyObject.GetComponent<Renderer>();
			generated.bodyTextures = new[] { modifier<CharacterSetTexture>(b) };
			generated.bodyTextures[0].material = skin;
			generated.eyeRenderers = new Renderer[] { part<MeshRenderer>(bodyObject, "eye") };
			generated.eyeRenderers[0].sharedMaterial = new Material();
			// One hair prefab serves boys, girls and the cap model, so all three point at the same
			// transform. The cap's instance starts disabled.
			Transform hair = Resources.Load<GameObject>("hair").transform;
			generated.hairMaleModel = generated.hairFemaleModel = hair;
			generated.hairModel = modifier<CharacterAddInstance>(b);
			generated.hairModel.priority = 1;
			generated.hairModel.model = hair;
			generated.maleHairAdd = generated.femaleHairAdd = generated.hairModel;
			generated.hairModel.skipTransforms = true;
			// The same reference is both the hair's material and its material reference, and it
			// reads its material from the hair instance.
			generated.hairMaterial = generated.hairMaterialReference = b.AddComponent<CharacterMaterialReferenceFromInstance>();
			generated.hairMaterial.instance = generated.hairModel;
			generated.hairTargetMale = generated.hairTargetFemale = "hair";
			generated.hairSetTextures = new[] { modifier<CharacterSetTexture>(b) };
			generated.hairSetTextures[0].material = generated.hairMaterial;
			generated.capModel = modifier<CharacterAddInstance>(b);
			generated.capModel.model = hair;
			generated.capModel.skipTransforms = true;
			generated.capModel.enabled = false;
			// All four colour and sex lists share one array, {1, 2}.
			generated.whiteMaleHairs = generated.whiteFemaleHairs = generated.blackMaleHairs = generated.blackFemaleHairs = new[] { 1, 2 };

			CharacterManageDresses dresses = modifier<CharacterManageDresses>(b);
			dresses.child = character;
			// There is one renderer per BodyPart, in enum order, each named after its part. So
			// parts[(int)part] is that part's renderer, as DressTests index it.
			dresses.parts = new Renderer[Enum.GetValues(typeof(Part)).Length];
			for (int i = 0; i < dresses.parts.Length; i++) dresses.parts[i] = part<MeshRenderer>(bodyObject, ((Part)i).ToString());
			dresses.hidedParts = new Renderer[0];
		});
	}

	// A catalogue item of a bar's list: its object is the prefab of that name.
	protected ObjectViewerInfo item(ReorderableListBoxCollider list, string index, SwipeAction.Cathegory cathegory = SwipeAction.Cathegory.None)
	{
		GameObject go = child(list.gameObject, index);
		// The collider joins the list in call order, so items show in the viewer in the order the
		// test adds them.
		list.list.Add(go.AddComponent<BoxCollider>());
		ObjectViewerInfo info = go.AddComponent<ObjectViewerInfo>();
		info.index = index;
		info.swipeCathegory = cathegory;
		info.giveAlwaysToGold = false;
		// The item's ConnectedPrefab names the prefab with its own index, so that prefab must be
		// registered under the same name.
		go.AddComponent<ConnectedPrefab>().prefabName = index;
		// catalogue keeps the item so tests can check owned and selectedObjects by index.
		catalogue[index] = info;
		return info;
	}

	// A bar button whose catalogue opens in an ObjectViewer and whose items are dragged out of the bar as this type.
	// Its taps and swipes count on the button, and anywhere on the screen while the viewer is open.
	protected ObjectViewer objectButton(BarDragInfo bar, string name, Rect rect, InputHighlighterButton.DraggingType type, params SlotObject.Property[] properties)
	{
		ButtonInput input = button(bar.gameObject, name, rect);
		input.gameObject.AddComponent<DragGesture>().area = input.GetComponent<DropAreaRect>();
		InputHighlighterButton highlighter = input.gameObject.AddComponent<InputHighlighterButton>();
		highlighter.type = type;
		highlighter.bar = bar;
		input.gameObject.AddComponent<SlotObject>().properties = properties;
		input.gameObject.AddComponent<ReorderableListBoxCollider>();
		ObjectViewer viewer = input.gameObject.AddComponent<ObjectViewer>();
		viewer.bar = bar;
		viewer.GetComponent<ObjectViewerInput>().viewer = viewer;
		viewer.expansionCamera = part<Camera>(input.gameObject, "viewer camera");
		// The viewer camera sits at z -100, far from the room camera at z -5.
		viewer.expansionCamera.transform.position = new Vector3(0, 0, -100);
		GameObject touch = child(input.gameObject, "touch area"), swipe = child(input.gameObject, "swipe area");
		part<DropAreaRect>(touch, "button").rect = rect;
		// The two screen-wide areas start disabled and are the viewer's enable list. The button's
		// own touch rect stays on at all times. Screen.width and Screen.height are read once,
		// here.
		viewer.enable = new MonoBehaviour[] { part<DropAreaRect>(touch, "screen"), part<DropAreaRect>(swipe, "screen") };
		foreach (DropAreaRect screen in viewer.enable)
		{
			screen.rect = new Rect(0, 0, Screen.width, Screen.height);
			screen.enabled = false;
		}
		input.GetComponent<TouchGesture>().area = touch.AddComponent<DropAreaCollection>();
		input.gameObject.AddComponent<SwipeGesture>().area = swipe.AddComponent<DropAreaCollection>();
		// Only left and right swipes are listened for.
		input.GetComponent<SwipeGesture>().directions = new[] { HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Left, HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Right };
		return viewer;
	}

	// The viewer opened with a tap on its button, swiped left until it shows that item, and closed on it.
	protected void choose(ObjectViewer viewer, string item)
	{
		browse(viewer, item);
		// The tap at (300, 600) closes the open viewer on its central item, and 20 frames let it
		// close.
		tap(new Vector2(300, 600));
		Host.frames(20);
	}

	// The viewer opened with a tap on its button, unless it is open, and swiped left until it shows that item.
	protected void browse(ObjectViewer viewer, string item)
	{
		if (!viewer.expanded)
			tap(viewer.GetComponent<MyButton>().position);
		Host.frames(20);
		// The loop stops when the central item has that name, or after as many swipes as the list
		// has entries, so a missing name cannot loop forever. The name test runs first, so
		// centralObject must index the list.
		for (int i = 0; viewer.objectsToExpand.list[viewer.centralObject].name != item && i < viewer.objectsToExpand.list.Count; i++)
		{
			// Each swipe goes from x 900 to 300 through 700, 500 and 300, one frame per touch, and
			// then 45 frames let the viewer settle.
			Host.touch(0, TouchPhase.Began, new Vector2(900, 300));
			Host.frame();
			for (int x = 700; x >= 300; x -= 200)
			{
				Host.touch(0, TouchPhase.Moved, new Vector2(x, 300));
				Host.frame();
			}
			Host.touch(0, TouchPhase.Ended, new Vector2(300, 300));
			Host.frames(45);
		}
	}

	// A slot of the room for objects of these properties, with the hand's area over what it holds.
	protected SlotPositioning slot(GameObject slots, string name, Vector3 position, ObjectViewer viewer, params SlotObject.Property[] properties)
	{
		GameObject go = child(slots, name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		SlotPositioning slot = go.AddComponent<SlotPositioning>();
		go.AddComponent<AreaActionDispatcher>();
		// area gets only SlotRoom drops of these properties, so a slot refuses an object whose
		// property it lacks, as the floor does for the bear.
		DropArea area = go.GetComponent<DropAreaCollider>();
		area.types = new[] { InputHighlighterButton.DraggingType.SlotRoom };
		area.slotProperties = properties;
		slot.viewer = viewer;
		// The owner is the ObjectOwnerCollection on the parent, so the caller must add it before
		// making slots; SlotTests adds it to areas first.
		slot.owners = new[] { slots.GetComponent<ObjectOwnerCollection>() };
		go.AddComponent<ObjectOwner>().index = name;
		// The hand area is a child that takes Use drops and removes what the slot holds.
		// SlotTests' held skips it by name.
		GameObject hand = child(go, "hand area");
		hand.AddComponent<BoxCollider>();
		hand.AddComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.Use };
		hand.AddComponent<RemoveFromSlot>();
		hand.AddComponent<AreaActionDispatcher>();
		return slot;
	}

	static ReorderableListBoxCollider list(GameObject parent, string name)
	{
		return part<ReorderableListBoxCollider>(parent, name);
	}

	void build(GameObject s, float hour, Action<GameObject> extra)
	{
		scene = s.GetComponent<SwapScene>();
		info = s.AddComponent<GUIInfo>();
		// place tells the GUI that this scene is the room.
		info.place = GUIState.Place.Room;
		s.AddComponent<SetupGUI>();
		s.AddComponent<InputOptions>();
		mainCamera = part<Camera>(s, "camera");
		// The tag makes this camera Camera.main, which tests use for screen points.
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0, 0, -5);
		room = part<GenerateChildren>(s, "room");
		room.scene = scene;
		room.child = Resources.Load<GameObject>("baby").transform;
		room.fakeSeconds = true;
		// The fake clock starts at hour × 3600 seconds and runs at speed 0, so it stays there;
		// hour 12 gives 43200. Tests move it by writing baseFakeSeconds.
		room.baseFakeSeconds = hour * 3600;
		room.speedFakeSeconds = 0;
		// The wall and floor renderers pair with the textures "wall" and "floor" in this order.
		// J20 expects names such as "stanzetta/boy/day/wall".
		room.renderers = new Renderer[] { wall = part<MeshRenderer>(s, "wall"), floor = part<MeshRenderer>(s, "floor") };
		wall.sharedMaterial = new Material();
		floor.sharedMaterial = new Material();
		room.textures = new[] { "wall", "floor" };
		room.dayNightLights = new[] { sun = part<Light>(s, "sun") };
		room.ligthLights = new[] { lamp = part<Light>(s, "lamp") };
		room.boyObjects = new[] { boyToy = child(s, "train") };
		room.girlObjects = new[] { girlToy = child(s, "doll") };
		// Both toys start inactive, and J20 expects the room to turn on only the one for the
		// baby's sex.
		boyToy.SetActive(false);
		girlToy.SetActive(false);
		GameObject lists = child(s, "catalogue");
		room.dressesObjects = list(lists, "dresses");
		room.homeObjects = list(lists, "home");
		room.gamesObjects = list(lists, "games");
		room.otherObjects = list(lists, "other");
		room.hairObjects = list(lists, "hair");
		room.premiumObject = part<ObjectViewerInfo>(lists, "premium");
		room.premiumObject.premiumMode = true;
		room.baseDresses = child(s, "base dresses").transform;
		// The base dresses are catalogue entries outside any bar list. Each one points at its
		// dresses/ prefab from babyPrefab.
		foreach (string dress in new[] { "shirt", "tshirt", "pants", "cap" })
		{
			ObjectViewerInfo info = part<ObjectViewerInfo>(room.baseDresses.gameObject, dress);
			info.index = dress;
			info.gameObject.AddComponent<ConnectedPrefab>().prefabName = "dresses/" + dress;
			catalogue[dress] = info;
		}
		room.areas = child(s, "areas");
		s.AddComponent<Sequence>().scene = scene;
		room.giftAction = part<GiftAction>(s, "gift");
		room.giftAction.scene = scene;
		room.giftAction.generateChildren = room;
		room.giftAction.guiInfo = info;
		room.giftAction.button = part<MyButton>(s, "gift button");
		// Three null textures are shared by the normal and pressed images.
		room.giftAction.normalImages = room.giftAction.pressedImages = new Texture[3];
		// quilt reads scene, room and info, so it runs after they are set.
		room.quiltState = quilt(s);
		// extra runs last, so it can read or replace anything built above before the scene starts.
		if (extra != null) extra(s);
	}

	// The quilt over the bed: its edge goes up a unit along its path as the quilt spreads.
	QuiltState quilt(GameObject s)
	{
		QuiltState quilt = part<QuiltState>(s, "quilt");
		quilt.scene = scene;
		quilt.child = room.transform;
		quilt.guiInfo = info;
		// The quilt sits one unit below the origin with a 2 × 0.5 × 0.5 box, which is where
		// QuiltTests start their drags.
		quilt.transform.position = new Vector3(0, -1, 0);
		quilt.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 0.5f, 0.5f);
		quilt.GetComponent<DragGesture>().area = quilt.gameObject.AddComponent<DropAreaCollider>();
		DragAnimation drag = quilt.GetComponent<DragAnimation>();
		drag.joint = child(quilt.gameObject, "edge").transform;
		drag.positions = quilt.gameObject.AddComponent<BonePositionInformations>();
		// The edge has two positions, zero and one unit up. These match the spread clip's curve
		// from y 0 to 1 over its second.
		drag.positions.positions = new[] { Vector3.zero, Vector3.up };
		drag.animationClip = Host.animationClip("spread", 1f);
		drag.animationClip.SetCurve("edge", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 0, 1, 1));
		drag.defaultAnimation = quilt.gameObject.AddComponent<Animation>();
		drag.defaultAnimation.AddClip(drag.animationClip, "spread");
		drag.receiver = quilt.gameObject;
		quilt.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		quilt.gameObject.AddComponent<QuiltManager>();
		return quilt;
	}

	// The camera's rotation by drags, off until the rotate button turns it on.
	protected CameraRotation cameraRotation()
	{
		CameraRotation rotation = mainCamera.gameObject.AddComponent<CameraRotation>();
		// All three start off in one chained assignment. The DragGesture is fetched, not added, so
		// it must already be on the camera.
		rotation.enabled = mainCamera.GetComponent<DragGesture>().enabled = mainCamera.gameObject.AddComponent<TwoFingersGestures>().enabled = false;
		return rotation;
	}

	// The objectives of the day, with those the test adds under it.
	protected ObjectiveManager objectiveManager(GameObject s)
	{
		ObjectiveManager manager = child(s, "objectives").AddComponent<ObjectiveManager>();
		manager.scene = scene;
		manager.baby = room.transform;
		manager.generateChildren = room;
		manager.secondsBeforeShowing = 0.5f;
		// The scene keeps the manager too, so the rest of the scene reaches it through scene.
		scene.objectiveManager = manager;
		return manager;
	}

	/// <summary>
	/// By default an objective is fixed, always active and worth no coins. Its name serves both as
	/// its object's name and as objectiveName.
	/// </summary>
	protected T objective<T>(ObjectiveManager manager, string name, bool fixedOne = true, int coins = 0) where T : Objective
	{
		T o = child(manager.gameObject, name).AddComponent<T>();
		o.objectiveName = name;
		o.manager = manager;
		o.baseObjective = fixedOne;
		o.alwaysActive = true;
		o.coins = coins;
		return o;
	}

	// Taking the baby in the arms: the area the hand (Use) is dropped on, the camera coming close, the phone rocked.
	protected HugBaby hugArea(GameObject s)
	{
		CameraRotation rotation = cameraRotation();
		HugBaby hug = child(s, "hug area").AddComponent<HugBaby>();
		hug.gameObject.AddComponent<AreaActionDispatcher>();
		hug.baby = room.transform;
		hug.baseParent = s.transform;
		hug.joint = child(s, "arms").transform;
		// 5 is the Reference on the baby prefab's hug view.
		hug.referenceEnding = 5;
		// The camera's transform serves as both the position target and the thing rotated. The
		// rotation from cameraRotation serves as both the main camera and the camera rotation.
		hug.cameraPosition = hug.rotateCamera = mainCamera.transform;
		hug.mainCamera = hug.cameraRotation = rotation;
		hug.firstClip = Host.animationClip("hug", 0.5f);
		hug.secondClip = Host.animationClip("hold", 0.5f);
		// Both clips last 0.5 s, matching the two animation times. The minimum and maximum for
		// stopping the crying are equal at 0.1.
		hug.animation1Time = hug.animation2Time = 0.5f;
		hug.minimumStopCrying = hug.maximumStopCrying = 0.1f;
		hug.guiInfo = info;
		InputHugBaby input = hug.GetComponent<InputHugBaby>();
		input.rotateCamera = mainCamera.transform;
		input.cryStepPerSecond = 1;
		return hug;
	}

	// The nursery scene started: three of the baby prefab in five cradles. Returns the cradles.
	protected Transform[] enterNursery()
	{
		Transform[] places = null;
		startGame("nursery", s =>
		{
			GenerateChildrenNursery nursery = s.AddComponent<GenerateChildrenNursery>();
			nursery.babyPrefab = Resources.Load<GameObject>("baby").transform;
			// places is filled inside the builder, so it holds the five cradles, "cradle 0" to
			// "cradle 4", only after startGame has run it.
			nursery.babyPositions = places = Enumerable.Range(0, 5).Select(i => child(s, "cradle " + i).transform).ToArray();
			// Each cradle gets a renderer that the nursery uses as a target.
			nursery.targs = places.Select(p => p.gameObject.AddComponent<MeshRenderer>()).ToArray<Renderer>();
			nursery.generator = s.AddComponent<SeedGenerator>();
		});
		Host.frames(3);
		return places;
	}

	// The game saved with an account and this baby, started from its splash, which swaps to the room at that hour;
	// services adds to the SceneManager object.
	protected void enterRoom(bool male, float hour, Action<GameObject> extra = null, Action<Data> saved = null, Action<GameObject> services = null)
	{
		Data data = null;
		// The Data is built under the host only to write the save. Because the save happens before
		// Host.reset, the game started afterwards is the one that reads it.
		Host.build(() => data = new GameObject("data").AddComponent<Data>());
		(data["game"].data as GameData).withAccount = true;
		(data["baby"].data as BabyData).male = male;
		// saved may change any other entry before it is written.
		if (saved != null) saved(data);
		data.save();
		Host.reset();
		babyPrefab();
		// The room scene is only registered here. The splash swaps to it after 0.1 s, and the 12
		// frames cover the swap and the room's first frames.
		Host.scene("stanzetta", () => GameTest.scene("stanzetta", s => build(s, hour, extra)));
		startGame("splash", s =>
		{
			SwapSceneAfterTime splash = s.AddComponent<SwapSceneAfterTime>();
			splash.continueSceneName = "stanzetta";
			splash.time = 0.1f;
		}, services);
		Host.frames(12);
	}
}
