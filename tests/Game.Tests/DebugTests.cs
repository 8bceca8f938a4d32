/*
 * Drives the debug page from one test. page builds the scene and keeps the two text boxes and the
 * rate box in fields. type and rate wrap the tap, input and frame steps. The test checks that
 * advancing a day, typing into the boxes and choosing in the rate box change the saved data and
 * the player prefs, and that Escape quits.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

// The debug page: a button that moves the objectives a day on, boxes for the baby's delta seconds and the diaper's
// time, Exit, and the rate box with its three buttons.
public class DebugTests : GameTest
{
	TextBox delta, diaper;
	TextBoxShower rateBox;

	void page(GameObject s)
	{
		Camera camera = child(s, "camera").AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -10);
		// The advance day button covers Rect(0, 0, 100, 60), so the tap at (50, 30) lands on its
		// centre.
		actionButton(s, "advance day", new Rect(0, 0, 100, 60)).AddComponent<DebugAdvanceDay>().transitionTime = 0.1f;
		delta = textBox(s, "delta seconds", 1, camera);
		delta.gameObject.AddComponent<DebugDeltaSeconds>();
		diaper = textBox(s, "diaper time", -1, camera);
		diaper.gameObject.AddComponent<DebugDiaperTime>();
		s.AddComponent<Exit>();
		rateBox = box(s, "rate box");
		rateBox.texts = new SelectableText[3];
		foreach (RateAction.ActionType type in new[] { RateAction.ActionType.Rate, RateAction.ActionType.DontRate, RateAction.ActionType.RemindsLater })
		{
			// Each button's rect starts at x = 400 + 200 * type and is 150 by 80. For a type with
			// value 2 it spans x 800 to 950 and y 300 to 380, which rate() hits at (875, 340).
			RateAction rate = actionButton(rateBox.gameObject, type.ToString(), new Rect(400 + 200 * (int)type, 300, 150, 80)).AddComponent<RateAction>();
			rate.action = type;
			rate.shower = rateBox;
			rate.gameObject.AddComponent<MeshRenderer>();
			rateBox.texts[(int)type] = rate.gameObject.AddComponent<SelectableText>();
		}
	}

	Data data { get { return MySceneManager.getCurrent().data; } }
	/// <summary>
	/// The file is read again on every access, so each assert sees the prefs as they are at that
	/// moment.
	/// </summary>
	string prefs { get { return System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "PlayerPrefs.txt")); } }

	void type(TextBox box, string text)
	{
		// Tapping the centre of the box's DropAreaRect focuses it. The three frames after typing
		// let the text reach the box before the caller checks it.
		tap(box.GetComponent<DropAreaRect>().rect.center);
		Host.type(text);
		Host.frames(3);
	}

	void rate(RateAction.ActionType type)
	{
		rateBox.show();
		tap(new Vector2(475 + 200 * (int)type, 340));
		// Every choice is expected to close the box. The next rate call reopens it with show().
		Assert.False(rateBox.gui.enabled);
	}

	[Fact]
	public void J53_TheDebugToolsChangeTheDataTheRateBoxIsSavedAndBackQuits()
	{
		Data saved = null;
		Host.build(() => saved = new GameObject("data").AddComponent<Data>());
		(saved["objectives"].data as ObjectiveManager.ObjectiveData).objectives["diaper1"] = "2 600";
		saved.save();
		Host.reset();
		startGame("debug", page);
		ObjectiveManager.ObjectiveData objectives = data["objectives"].data as ObjectiveManager.ObjectiveData;
		int day = objectives.daysNumber;
		tap(new Vector2(50, 30));
		Host.frames(5);
		Assert.Equal(day + 1, objectives.daysNumber);

		Assert.Equal("600", diaper.text);
		// Typing appends to the box's text. The diaper box starts at "600", so typing "0" makes it
		// "6000", which is saved back as "2 6000". Per the asserts, "abc" and "x" leave both saved
		// values unchanged.
		type(delta, "120");
		type(delta, "abc");
		type(diaper, "0");
		type(diaper, "x");
		Data fresh = null;
		// No reset happens here, so the fresh Data reads what the debug boxes have already saved.
		Host.build(() => fresh = new GameObject("fresh").AddComponent<Data>());
		Assert.Equal(120, (fresh["baby"].data as BabyData).deltaSeconds);
		Assert.Equal("2 6000", (fresh["objectives"].data as ObjectiveManager.ObjectiveData).objectives["diaper1"]);
		Assert.Equal(day + 1, (fresh["objectives"].data as ObjectiveManager.ObjectiveData).daysNumber);

		rate(RateAction.ActionType.RemindsLater);
		Assert.Contains("remindRate=", prefs);
		rate(RateAction.ActionType.Rate);
		// Rate is the only choice expected to log an OpenURL line. The Single check further down
		// confirms that none of the other choices logs one.
		Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.babycare.game", lines());
		Assert.Contains("lastRatedVersion=" + Application.version, prefs);
		// Choosing Rate is expected to drop the reminder key. Choosing DontRate after RemindsLater
		// is expected to drop it as well.
		Assert.DoesNotContain("remindRate=", prefs);
		rate(RateAction.ActionType.RemindsLater);
		rate(RateAction.ActionType.DontRate);
		Assert.DoesNotContain("remindRate=", prefs);
		Assert.Single(lines(), l => l.StartsWith("OpenURL"));

		Assert.False(Host.quitted);
		// The Escape key is held for one frame, and that frame is expected to set Host.quitted.
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Assert.True(Host.quitted);
	}
}
