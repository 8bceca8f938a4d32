using System.Collections.Generic;
using UnityEngine;

// What the scenes hold that several areas' tests build alike: phrases of the English language, bar buttons
// tapped in their screen rect, a plain tap.
public static class Builders
{
	public static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The English phrases, added to the SceneManager's internationalization.
	public static void phrases(GameObject sceneManager, Dictionary<string, string> phrases)
	{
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
		go.transform.position = new Vector3(rect.center.x / Screen.width, rect.center.y / Screen.height, 0);
		ButtonInput input = go.AddComponent<ButtonInput>();
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		go.GetComponent<DropAreaRect>().rect = rect;
		return input;
	}

	public static void tap(Vector2 position)
	{
		Host.touch(0, TouchPhase.Began, position);
		Host.frame();
		Host.touch(0, TouchPhase.Ended, position);
		Host.frames(3);
	}
}
