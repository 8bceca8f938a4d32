/*
 * Tests Dr. Live: the tutorial Sequence, and the doctor button's HelpAction choosing a help
 * element. room builds the sequence from child actions named in run order, "1 show" to "5 hide".
 * It also builds a dialogue box that moves between y 2 and y -5, a text fed from the dialogues
 * table, and a bar of bottle, toy and doctor buttons. start loads the table through phrases, sets
 * withTutorial and hadBirthday on the game data, and runs 30 frames before the test acts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Builders;
using Object = UnityEngine.Object;

// The room's Dr. Live: the dialogue box that slides in from below, its text waiting for a tap between pages,
// the tutorial sequence, a bar of two buttons and the Dr. Live help button.
public class TutorialTests : GameTest
{
	Sequence sequence;
	HideDrLive box;
	GameObject cake;
	TextMesh text;
	BarDragInfo bar;
	ButtonInput bottle, toy, doctor;
	GUIInfo info;
	GameObject hud;
	StandardHelpElement hug, wash;

	/// <summary>
	/// Phrase table by key. Patterns such as "intro{0}" take pages by index, so "intro0" comes
	/// before "intro1".
	/// </summary>
	static readonly Dictionary<string, string> dialogues = new Dictionary<string, string>
	{
		{ "empty", "" }, { "intro0", "Welcome" }, { "intro1", "Feed the baby" }, { "birthday0", "Happy birthday" }, { "help1_0", "Hug it" }, { "help2_0", "Wash it" },
	};

	/// <summary>
	/// Each action is a child of the sequence object. Only the intro and the bar buttons are marked
	/// as tutorial steps.
	/// </summary>
	T action<T>(string name, bool tutorial) where T : SequenceAction
	{
		T a = child(sequence.gameObject, name).AddComponent<T>();
		a.tutorial = tutorial;
		return a;
	}

	void room(GameObject s)
	{
		info = s.AddComponent<GUIInfo>();
		info.lighted = true;
		sequence = child(s, "tutorial").AddComponent<Sequence>();
		sequence.scene = s.GetComponent<SwapScene>();
		sequence.firstWait = 0.1f;
		sequence.tutorialOff = true;
		box = child(s, "drLive box").AddComponent<HideDrLive>();
		// The box is shown at y 2 and hidden at the reference's y of -5, moving at speed 2.
		box.transform.position = new Vector3(0, 2, 0);
		box.hiddenReference = child(s, "hidden").transform;
		box.hiddenReference.position = new Vector3(0, -5, 0);
		box.speed = 2;
		SequenceDialogueDefault dialogue = s.AddComponent<SequenceDialogueDefault>();
		dialogue.textBox = box;
		dialogue.drLive = child(s, "drLive").AddComponent<DrLiveChange>();
		dialogue.drLive.sprites = new Sprite[2];
		text = child(box.gameObject, "text").AddComponent<TextMesh>();
		text.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		text.gameObject.AddComponent<FontFormatter>();
		dialogue.syncronizer = text.gameObject.AddComponent<SyncronizeText>();
		dialogue.syncronizer.baseString = "empty";
		dialogue.wait = text.gameObject.AddComponent<WaitForNextMessage>();
		// The wait for the next message starts off, and the dialogue both enables and disables it.
		dialogue.wait.enabled = false;
		text.gameObject.AddComponent<TouchGesture>();
		// The text's tap input has priority 10 and starts off.
		text.GetComponent<InputObject>().priority = 10;
		text.GetComponent<InputObject>().enabled = false;
		dialogue.behavioursToEnable = dialogue.behavioursToDisable = new MonoBehaviour[] { dialogue.wait };

		action<SequenceShowHideDrLive>("1 show", false).drLive = box;
		SequenceDialogue intro = action<SequenceDialogue>("2 intro", true);
		intro.baseString = "intro{0}";
		intro.emptyDrLive = false;
		SequenceEnableButtonsInBar buttons = action<SequenceEnableButtonsInBar>("3 buttons", true);
		SequenceBirthday birthday = action<SequenceBirthday>("4 birthday", false);
		birthday.baseString = "birthday{0}";
		birthday.emptyDrLive = false;
		// A birthdayDays of 0 makes the birthday page and the cake part of the run.
		birthday.birthdayDays = 0;
		birthday.birthdayObject = cake = child(s, "cake");
		cake.SetActive(false);
		action<SequenceShowHideDrLive>("5 hide", false).drLive = box;

		bar = child(s, "bar").AddComponent<BarDragInfo>();
		// The rects stack bottle (y 500), toy (y 380) and doctor (y 260), each 100 tall, so taps
		// at y 550, 430 and 310 hit them.
		bottle = button(bar.gameObject, "bottle", new Rect(0, 500, 100, 100));
		toy = button(bar.gameObject, "toy", new Rect(0, 380, 100, 100));
		buttons.bar = bar;
		// The toy is listed as disabled, so after the tutorial a tap on it does nothing while the
		// bottle still takes taps.
		buttons.disabledButtons = new[] { toy.gameObject };
		doctor = button(bar.gameObject, "doctor", new Rect(0, 260, 100, 100));
		HelpAction help = doctor.gameObject.AddComponent<HelpAction>();
		help.disableDuringHelp = new[] { hud = child(s, "hud") };
		// Hug has priority 1 and wash priority 2. The test expects "Wash it", the higher number,
		// to run first.
		help.elements = new HelpElement[] { hug = helpElement(s, 1), wash = helpElement(s, 2) };
	}

	StandardHelpElement helpElement(GameObject s, int priority)
	{
		StandardHelpElement element = child(s, "help " + priority).AddComponent<StandardHelpElement>();
		element.priority = priority;
		element.sequence = sequence;
		element.guiInfo = info;
		SequenceDialogue dialogue = element.gameObject.AddComponent<SequenceDialogue>();
		// Element 1 reads "help1_0", and element 2 reads "help2_0".
		dialogue.baseString = "help" + priority + "_{0}";
		dialogue.emptyDrLive = false;
		return element;
	}

	void start(bool tutorial, bool hadBirthday = false)
	{
		// phrases gives the scene the dialogues table before the room is built.
		startGame("room", room, m => phrases(m, dialogues));
		(MySceneManager.getCurrent().data["game"].data as GameData).withTutorial = tutorial;
		(MySceneManager.getCurrent().data["babyStatus"].data as BabyStatusData).hadBirthday |= hadBirthday;
		Host.frames(30);
	}

	[Fact]
	public void J14_TheTutorialTalksInOrderAndEndsForGood()
	{
		start(true);
		// After 30 frames the box is shown at y 2 with the first intro page.
		Assert.Equal(2f, box.transform.position.y);
		Assert.Contains("Welcome", text.text);
		tap(new Vector2(640, 360));
		Assert.Contains("Feed the baby", text.text);
		tap(new Vector2(640, 360));
		Host.frames(10);
		// The birthday page follows the intro and shows the cake.
		Assert.Contains("Happy birthday", text.text);
		Assert.True(cake.activeSelf);
		tap(new Vector2(640, 360));
		Host.frames(30);
		// After the last page the box is hidden at y -5 and the tutorial flag is cleared in the
		// game data.
		Assert.Equal(-5f, box.transform.position.y);
		Assert.False((MySceneManager.getCurrent().data["game"].data as GameData).withTutorial);
		tap(new Vector2(50, 430));
		tap(new Vector2(50, 550));
		Assert.False(toy.clicked);
		Assert.True(bottle.clicked);

		// After a reset and a start without the tutorial nothing runs: no cake, and the box stays
		// hidden.
		Host.reset();
		start(false);
		Assert.False(cake.activeSelf);
		Assert.Equal(-5f, box.transform.position.y);
	}

	[Fact]
	public void J15_TheDoctorButtonRunsTheMostPressingHelpOutsideTheTutorial()
	{
		start(false, true);
		GameData game = MySceneManager.getCurrent().data["game"].data as GameData;
		game.withTutorial = true;
		// While the tutorial flag is on, the doctor button starts no help.
		tap(new Vector2(50, 310));
		Assert.False(info.drLive);
		game.withTutorial = false;

		tap(new Vector2(50, 310));
		Host.frames(5);
		Assert.Contains("Wash it", text.text);
		Assert.True(info.drLive);
		// While help runs, the hud is switched off.
		Assert.False(hud.activeSelf);
		tap(new Vector2(640, 360));
		Host.frames(5);
		Assert.False(info.drLive || doctor.clicked);
		Assert.True(hud.activeSelf);

		// With both elements marked normallySkip, the doctor button runs nothing and the hud stays
		// on.
		hug.normallySkip = wash.normallySkip = true;
		tap(new Vector2(50, 310));
		Assert.False(info.drLive || doctor.clicked);
		Assert.True(hud.activeSelf);
	}

	[Fact]
	public void J15_BackDuringTheHelpEndsIt()
	{
		start(false, true);
		tap(new Vector2(50, 310));
		Host.frames(5);
		Assert.True(info.drLive);
		// back() ends the help the same way the last tap did, and the hud comes back.
		back();
		Host.frames(5);
		Assert.False(info.drLive || doctor.clicked);
		Assert.True(hud.activeSelf);
	}
}

public class HelpSlidesTests : GameTest
{
	[Fact]
	public void J16_TheSlidesOpenOnATapMoveOnAndGiveTheInputBackAtTheEnd()
	{
		Material plane = new Material { color = new Color(1, 1, 1, 0) };
		// The slides camera prefab has a plane with a Reference of 20 and a fully transparent
		// material. The test reads the plane's alpha and texture from that same Material object.
		GameObject cameraPrefab = Host.prefab("slidesCamera", go =>
		{
			go.AddComponent<Camera>();
			GameObject p = child(go, "plane");
			p.AddComponent<Reference>().reference = 20;
			p.AddComponent<MeshRenderer>().sharedMaterial = plane;
		});
		HelpSlides slides = null;
		InputObject next = null;
		InputStack stack = null;
		startGame("room", s =>
		{
			stack = s.GetComponent<InputStack>();
			slides = child(s, "slides").AddComponent<HelpSlides>();
			slides.slidesCamera = cameraPrefab.GetComponent<Camera>();
			slides.slides = new[] { "slides/feed", "slides/wash" };
			GameObject n = child(slides.gameObject, "next");
			n.AddComponent<NextSlide>();
			n.AddComponent<TouchGesture>();
			next = n.GetComponent<InputObject>();
			// The next-slide input stays off until the slides open.
			next.enabled = false;
			slides.inputs = new[] { next };
			GameObject proxy = child(s, "help button");
			proxy.AddComponent<HelpSlidesProxy>().helpSlides = slides;
			proxy.AddComponent<TouchGesture>().area = proxy.AddComponent<DropAreaRect>();
			// The help button covers (1180, 620, 100, 100). The tap at (1230, 670) is its centre,
			// while the earlier tap at (640, 360) misses it.
			proxy.GetComponent<DropAreaRect>().rect = new Rect(1180, 620, 100, 100);
		});
		Host.frames(2);
		tap(new Vector2(640, 360));
		Assert.False(slides.showed);

		tap(new Vector2(1230, 670));
		Host.frames(40);
		// After 40 frames the slides show, the input stack is exclusive, next is on and the plane
		// is opaque.
		Assert.True(slides.showed && stack.exclusiveMode && next.enabled);
		Assert.Equal(1f, plane.color.a);
		Assert.StartsWith("slides/feed", plane.mainTexture.name);
		// Each tap moves on one slide, and the tap after the last one closes them.
		tap(new Vector2(640, 360));
		Assert.StartsWith("slides/wash", plane.mainTexture.name);
		tap(new Vector2(640, 360));
		Host.frames(40);
		Assert.False(slides.showed || stack.exclusiveMode || next.enabled);
		Assert.Equal(0f, plane.color.a);
		// No camera is left in the scene once the slides close.
		Assert.Empty(Object.FindObjectsOfType<Camera>());
	}
}
