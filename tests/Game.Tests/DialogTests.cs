/*
 * Tests the input hand-off between a text box and the scene's InputStack. DialogStack is expected
 * to run queued dialogs one at a time. TextEntryTests types into two synchronized name boxes and
 * checks that an OK text is turned on only once both boxes hold text. The helpers here build
 * tappable buttons and dialogs whose single behaviour starts disabled, so the test can see when
 * the stack turns it on.
 */
using UnityEngine;
using Xunit;
using static Builders;

public class DialogTests : GameTest
{
	// A button tapped in its rect that sends ActionSelected, with its text on or off.
	static GameObject textButton(GameObject parent, string name, Rect rect, bool on)
	{
		GameObject go = actionButton(parent, name, rect);
		go.AddComponent<MeshRenderer>();
		SelectableText text = go.AddComponent<SelectableText>();
		// A button built with on set to false serves as the locked case: the test expects a tap on
		// it not to show the box.
		text.activated = on;
		text.enableOnSelect = false;
		return go;
	}

	static Dialog dialog(GameObject parent, string name)
	{
		Dialog d = child(parent, name).AddComponent<Dialog>();
		d.renderers = new Renderer[] { d.gameObject.AddComponent<MeshRenderer>() };
		d.behaviours = new MonoBehaviour[] { d.gameObject.AddComponent<SequenceWait>() };
		// The behaviour starts disabled so that its becoming enabled shows which dialog the stack
		// is running.
		d.behaviours[0].enabled = false;
		return d;
	}

	[Fact]
	public void J18_ABoxTakesTheInputUntilATapAndDialogsShowOneAfterAnother()
	{
		TextBoxShower box = null;
		InputStack stack = null;
		Dialog first = null, second = null;
		startGame("room", s =>
		{
			stack = s.GetComponent<InputStack>();
			box = Builders.box(s, "box");
			textButton(s, "info", new Rect(0, 0, 100, 100), true).AddComponent<ShowBoxAction>().box = box;
			textButton(s, "locked", new Rect(200, 0, 100, 100), false).AddComponent<ShowBoxAction>().box = box;
			first = dialog(s, "first");
			second = dialog(s, "second");
		});
		Host.frames(2);
		// The point (250, 50) lies inside the locked button's rect, which spans x 200 to 300.
		tap(new Vector2(250, 50));
		Assert.False(box.gui.enabled);

		tap(new Vector2(50, 50));
		Assert.True(box.gui.enabled && box.input.enabled);
		// While the box is shown, its input is expected to be the only exclusive object on the
		// scene's stack.
		Assert.Equal(new[] { box.input }, stack.exclusiveObjects.ToArray());
		// A tap away from both buttons is expected to close the box and to leave exclusive mode.
		tap(new Vector2(640, 360));
		Assert.False(box.gui.enabled || box.input.enabled || stack.exclusiveMode);

		DialogStack dialogs = first.gameObject.AddComponent<DialogStack>();
		dialogs.addDialog(first);
		dialogs.addDialog(second);
		Host.frames(40);
		Assert.True(first.behaviours[0].enabled);
		// After 40 frames, only the first dialog is expected to be running, with its renderer's
		// alpha at 0.5.
		Assert.Equal(0.5f, first.renderers[0].material.color.a);
		Assert.False(second.behaviours[0].enabled);
		// Stopping the first dialog is expected to hand over to the second within the next 40
		// frames.
		first.stop();
		Host.frames(40);
		Assert.False(first.behaviours[0].enabled);
		Assert.True(second.behaviours[0].enabled);
	}
}

public class TextEntryTests : GameTest
{
	[Fact]
	public void J19_NamesTypedIntoTheBoxesTurnOnOkWhenAllAreFilled()
	{
		TextBox name = null, surname = null;
		SelectableText ok = null;
		InputBox input = null;
		startGame("creation", s =>
		{
			Camera camera = child(s, "camera").AddComponent<Camera>();
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject form = child(s, "form");
			name = textBox(form, "name", 1, camera);
			surname = textBox(form, "surname", -1, camera);
			ok = child(s, "ok").AddComponent<SelectableText>();
			TextBoxSyncronizer sync = form.AddComponent<TextBoxSyncronizer>();
			sync.targets = new[] { ok };
			// One synchronizer watches both boxes and drives the ok text. Each box lists it, so a
			// change in either box reaches it.
			name.syncronizers = surname.syncronizers = new[] { sync };
			sync.texts = new[] { name, surname };
			input = child(s, "input").AddComponent<InputBox>();
			input.style = new GUISkin();
		});
		Host.frames(3);
		Assert.False(ok.activated);

		tap(name.GetComponent<DropAreaRect>().rect.center);
		Host.type("Leonardo");
		Host.frames(3);
		// "Leonardo" is expected to be cut to its first five characters, both in the box's text
		// and in its TextMesh.
		Assert.Equal("Leona", name.text);
		Assert.Equal("Leona", name.GetComponent<TextMesh>().text);
		Assert.False(ok.activated);

		tap(surname.GetComponent<DropAreaRect>().rect.center);
		Host.type("Rossi");
		Host.frames(3);
		Assert.Equal("Rossi", surname.text);
		Assert.True(ok.activated);

		// No box is focused at this point, and the typed text is expected to land in the InputBox.
		Host.type("hi");
		Host.frame();
		Assert.Equal("hi", input.text);
	}
}
