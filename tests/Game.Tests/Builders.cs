using System.Collections.Generic;
using UnityEngine;

// What the scenes hold that several areas' tests build alike: phrases of the English language, bar buttons
// tapped in their screen rect, the column of draggable icons, a plain tap and a swipe.
public static class Builders
{
	/// <summary>
	/// The new object sits at its parent's origin.
	/// </summary>
	public static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// The English phrases, added to the SceneManager's internationalization.
	public static void phrases(GameObject sceneManager, Dictionary<string, string> phrases)
	{
		// The scene manager must hold internationalization/English. Otherwise Find returns null,
		// and .gameObject throws.
		GameObject english = sceneManager.transform.Find("internationalization/English").gameObject;
		foreach (KeyValuePair<string, string> p in phrases)
		{
			InternationalizationValue value = english.AddComponent<InternationalizationValue>();
			value.propertyName = p.Key;
			value.propertyValue = p.Value;
		}
	}

	// A bar button tapped in its rect (pixels), with its input on the scene's input stack.
	public static ButtonInput button(GameObject parent, string name, Rect rect)
	{
		GameObject go = child(parent, name);
		// The rect's centre as a fraction of the screen. For example, (1180, 600, 100, 100) gives
		// (1230, 650) over the screen size.
		go.transform.position = new Vector3(rect.center.x / Screen.width, rect.center.y / Screen.height, 0);
		ButtonInput input = go.AddComponent<ButtonInput>();
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		go.GetComponent<DropAreaRect>().rect = rect;
		return input;
	}

	// A button that sends ActionSelected to its object when tapped in its rect (pixels).
	public static GameObject actionButton(GameObject parent, string name, Rect rect)
	{
		GameObject go = child(parent, name);
		go.AddComponent<SimpleButton>();
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		go.GetComponent<DropAreaRect>().rect = rect;
		return go;
	}

	// A message box, hidden until shown, that a tap anywhere closes while it shows.
	public static TextBoxShower box(GameObject parent, string name)
	{
		TextBoxShower box = child(parent, name).AddComponent<TextBoxShower>();
		box.gui = box.gameObject.AddComponent<GUITexture>();
		box.text = box.gameObject.AddComponent<MeshRenderer>();
		box.gameObject.AddComponent<TouchGesture>();
		box.input = box.GetComponent<InputObject>();
		box.input.priority = 10;
		// Input, texture and text all start disabled, so the box is hidden and takes no taps until
		// shown.
		box.input.enabled = box.gui.enabled = box.text.enabled = false;
		return box;
	}

	// A box of five characters that a tap opens for typing, at this height in the form, seen by this camera.
	public static TextBox textBox(GameObject form, string name, float y, Camera camera)
	{
		GameObject go = child(form, name);
		go.transform.position = new Vector3(0, y, 0);
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(4, 1);
		go.AddComponent<TextMesh>();
		TextBox box = go.AddComponent<TextBox>();
		box.referenceCamera = camera;
		box.referenceTransform = form.transform;
		box.charMax = 5;
		box.GetComponent<TouchGesture>().area = box.GetComponent<DropAreaRect>();
		return box;
	}

	// A finger put down at from, moved along the path a quarter of each leg a frame, and lifted at its end.
	public static void drag(Vector2 from, params Vector2[] path)
	{
		Host.touch(0, TouchPhase.Began, from);
		Host.frame();
		Vector2 last = from;
		foreach (Vector2 p in path)
		{
			// Steps of i / 4 give 0.25, 0.5, 0.75 and 1, so each leg ends exactly on its point.
			for (int i = 1; i <= 4; i++)
			{
				Host.touch(0, TouchPhase.Moved, Vector2.Lerp(last, p, i / 4f));
				Host.frame();
			}
			last = p;
		}
		Host.touch(0, TouchPhase.Ended, last);
		Host.frames(3);
	}

	// A column of draggable icons along the screen's left edge, shown on a swipe and never hidden by time.
	public static IconPannel iconColumn(GameObject parent)
	{
		IconPannel column = child(parent, "icons").AddComponent<IconPannel>();
		column.IconSizeX = column.IconSizeY = 64;
		column.hiddenTime = -1;
		DraggableInputStateMachine machine = column.GetComponent<DraggableInputStateMachine>();
		// In screen fractions: the left tenth of the screen, full height.
		machine.area = new Rect(0, 0, 0.1f, 1);
		machine.iconsPerColumn = 1;
		machine.lenghtColumn = 1;
		machine.leftSpace = 0.05f;
		machine.draggable = true;
		return column;
	}

	// An icon of the column at this height of the screen (0 to 1).
	public static DraggableIcon icon(IconPannel column, string name, float y)
	{
		GameObject go = child(column.gameObject, name);
		go.transform.localPosition = new Vector3(0.05f, y, 0);
		go.AddComponent<GUITexture>();
		DraggableIcon icon = go.AddComponent<DraggableIcon>();
		// One texture serves both the normal and touched states.
		icon.normal = icon.touched = new Texture2D(64, 64, TextureFormat.RGBA32, false);
		return icon;
	}

	// A quick flick of one finger from one point to another, in a frame, and the frames that follow it.
	public static void swipe(Vector2 from, Vector2 to)
	{
		Host.touch(0, TouchPhase.Began, from);
		Host.frame();
		Host.touch(0, TouchPhase.Moved, to);
		Host.frame();
		Host.touch(0, TouchPhase.Ended, to);
		Host.frames(15);
	}

	// A coins (or points) counter of the screen.
	public static TextMonitor monitor(GameObject parent, string name, TextMonitor.MonitorType type = TextMonitor.MonitorType.Coins)
	{
		GameObject go = child(parent, name);
		go.AddComponent<TMPro.TextMeshProUGUI>();
		TextMonitor monitor = go.AddComponent<TextMonitor>();
		monitor.monitorType = type;
		monitor.startSize = monitor.endSize = 36;
		return monitor;
	}

	// The device's Back key pressed for a frame and released.
	public static void back()
	{
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Host.key(KeyCode.Escape, false);
	}

	public static void tap(Vector2 position)
	{
		Host.touch(0, TouchPhase.Began, position);
		Host.frame();
		Host.touch(0, TouchPhase.Ended, position);
		Host.frames(3);
	}

	static T inactive<T>(GameObject parent) where T : Component
	{
		GameObject go = child(parent, typeof(T).Name);
		// The object is deactivated before AddComponent, so the component's Awake is not called
		// while the form is built.
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static SelectableText[] choice(GameObject parent, int count, int active)
	{
		SelectableText[] texts = new SelectableText[count];
		for (int i = 0; i < count; i++)
		{
			texts[i] = inactive<SelectableText>(parent);
			// Only the index equal to active is activated. An out-of-range index activates none.
			texts[i].activated = i == active;
		}
		return texts;
	}

	// The new-game form filled in: Anna Rossi's baby, white skin (index 1 of 2), with the tutorial when tutorial is 0.
	public static GameCreationAction creationForm(GameObject scene, string babyName, int tutorial)
	{
		GameCreationAction creation = scene.AddComponent<GameCreationAction>();
		creation.scene = scene.GetComponent<SwapScene>();
		creation.parentName = inactive<TextBox>(scene);
		creation.parentName.text = "Anna";
		creation.lastName = inactive<TextBox>(scene);
		creation.lastName.text = "Rossi";
		// One box serves both the male and female name.
		creation.babyMaleName = creation.babyFemaleName = inactive<TextBox>(scene);
		creation.babyMaleName.text = babyName;
		creation.skin = choice(scene, 2, 1);
		creation.eye = choice(scene, 2, 0);
		creation.hair = choice(scene, 4, 2);
		creation.tutorial = choice(scene, 2, tutorial);
		return creation;
	}
}
