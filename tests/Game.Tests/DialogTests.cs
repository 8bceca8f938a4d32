using UnityEngine;
using Xunit;
using static Builders;

public class DialogTests : GameTest
{
	// A button tapped in its rect that sends ActionSelected, with its text on or off.
	static GameObject textButton(GameObject parent, string name, Rect rect, bool on)
	{
		GameObject go = child(parent, name);
		go.AddComponent<MeshRenderer>();
		SelectableText text = go.AddComponent<SelectableText>();
		text.activated = on;
		text.enableOnSelect = false;
		go.AddComponent<SimpleButton>();
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		go.GetComponent<DropAreaRect>().rect = rect;
		return go;
	}

	static Dialog dialog(GameObject parent, string name)
	{
		Dialog d = child(parent, name).AddComponent<Dialog>();
		d.renderers = new Renderer[] { d.gameObject.AddComponent<MeshRenderer>() };
		d.behaviours = new MonoBehaviour[] { d.gameObject.AddComponent<SequenceWait>() };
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
			box = child(s, "box").AddComponent<TextBoxShower>();
			box.gui = box.gameObject.AddComponent<GUITexture>();
			box.text = box.gameObject.AddComponent<MeshRenderer>();
			box.gameObject.AddComponent<TouchGesture>();
			box.input = box.GetComponent<InputObject>();
			box.input.priority = 10;
			box.input.enabled = box.gui.enabled = box.text.enabled = false;
			textButton(s, "info", new Rect(0, 0, 100, 100), true).AddComponent<ShowBoxAction>().box = box;
			textButton(s, "locked", new Rect(200, 0, 100, 100), false).AddComponent<ShowBoxAction>().box = box;
			first = dialog(s, "first");
			second = dialog(s, "second");
		});
		Host.frames(2);
		tap(new Vector2(250, 50));
		Assert.False(box.gui.enabled);

		tap(new Vector2(50, 50));
		Assert.True(box.gui.enabled && box.input.enabled);
		Assert.Equal(new[] { box.input }, stack.exclusiveObjects.ToArray());
		tap(new Vector2(640, 360));
		Assert.False(box.gui.enabled || box.input.enabled || stack.exclusiveMode);

		DialogStack dialogs = first.gameObject.AddComponent<DialogStack>();
		dialogs.addDialog(first);
		dialogs.addDialog(second);
		Host.frames(40);
		Assert.True(first.behaviours[0].enabled);
		Assert.Equal(0.5f, first.renderers[0].material.color.a);
		Assert.False(second.behaviours[0].enabled);
		first.stop();
		Host.frames(40);
		Assert.False(first.behaviours[0].enabled);
		Assert.True(second.behaviours[0].enabled);
	}
}
