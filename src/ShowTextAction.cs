/*
 * Fades a text panel in or out: ActionSelected runs doAction to show it and goBack runs it in
 * reverse, each cancelling any fade in progress. Showing raises objects and textObjects to
 * objectsTransparency and the plane to planeTransparency while the hidden lists fade away; hiding
 * does the opposite. Once the fade ends, setup snaps every alpha to its end value and toggles the
 * listed components and GameObjects.
 */
using UnityEngine;
using System.Collections;

public class ShowTextAction : MonoBehaviour {
	public Renderer plane;
	public Renderer[] objects;
	public TMPro.TextMeshPro[] textObjects;
	public Renderer[] hiddenObjects;
	public TMPro.TextMeshPro[] hiddenObjectsMeshPro;

	public MonoBehaviour[] toDisable;
	public GameObject[] toEnableFirst;
	public GameObject[] toEnableInit;
	public MonoBehaviour[] toEnableEnd;

	public float planeTransparency = 0.5f;
	public float objectsTransparency = 1f;
	public float time = 1f;

	public void Start () {
	}
	
	public void ActionSelected () {
		// A disabled component ignores selection, though goBack still runs.
		if(!enabled)
			return;
		StopAllCoroutines();
		StartCoroutine(doAction());
	}

	protected IEnumerator doAction(bool back = false) {
		float initTime = Time.time;

		// Showing starts these at alpha 0; hiding first turns off their InputObject (unless
		// skipAutoEnabling is set), so they stop taking input while fading.
		foreach(var obj in objects) {
			if (back) {
				var input = obj.GetComponent<InputObject>();
				if(input && !input.skipAutoEnabling)
					input.enabled = false;
			} else {
				var color = obj.material.color;
				color.a = 0;
				obj.material.color = color;
			}
		}
		foreach(var obj in textObjects) {
			if (back) {
				var input = obj.GetComponent<InputObject>();
				if(input && !input.skipAutoEnabling)
					input.enabled = false;
			} else {
				var color = obj.color;
				color.a = 0;
				obj.color = color;
			}
		}

		if(!back) {
			foreach(var g in toEnableFirst)
				g.SetActive(true);
		}

		// Waits one frame after activating toEnableFirst before the remaining toggles.
		yield return false;

		if (!back) {
			foreach(var c in toDisable)
				c.enabled = false;
		}

		if(!back) {
			foreach(var c in toEnableInit)
				c.SetActive(true);
		}

		if(back) {
			foreach(var c in toEnableEnd)
				c.enabled = false;
		}
		
		float t = 0;
		while (t < 1) {
			// Example: time 2, one second in, t is 0.5 and p is 0.5 either way; objects get alpha
			// 0.5 * objectsTransparency and hidden objects 0.5.
			float p = (!back ? t : 1 - t);

			foreach(var obj in objects) {
				var color = obj.material.color;
				color.a = p * objectsTransparency;
				obj.material.color = color;
			}
			foreach(var obj in hiddenObjects) {
				var color = obj.material.color;
				color.a = 1-p;
				obj.material.color = color;
			}
			foreach(var obj in textObjects) {
				var color = obj.color;
				color.a = p * objectsTransparency;
				obj.color = color;
			}
			foreach(var obj in hiddenObjectsMeshPro) {
				var color = obj.color;
				color.a = 1-p;
				obj.color = color;
			}
			var planeColor = plane.material.color;
			planeColor.a = p * planeTransparency;
			plane.material.color = planeColor;

			yield return null;
			// Measured from the start of doAction, including the one-frame wait; once it reaches 1
			// the loop exits and setup applies the exact end values.
			t = (Time.time - initTime)/time;
		}
		setup(back);
	}

	protected void setup(bool back) {
		Color color;
		foreach(var obj in objects) {
			color = obj.material.color;
			color.a = objectsTransparency;
			obj.material.color = color;
		}
		foreach(var obj in textObjects) {
			color = obj.color;
			color.a = objectsTransparency;
			obj.color = color;
		}
		foreach(var obj in hiddenObjects) {
			color = obj.material.color;
			color.a = (!back ? 0 : 1);
			obj.material.color = color;
		}
		foreach(var obj in hiddenObjectsMeshPro) {
			color = obj.color;
			color.a = (!back ? 0 : 1);
			obj.color = color;
		}
		color = plane.material.color;
		color.a = (!back ? planeTransparency : 0);
		plane.material.color = color;

		// Hiding restores toDisable and deactivates what showing activated; showing enables
		// toEnableEnd and turns InputObjects back on.
		if(back)
			foreach(var c in toDisable)
				c.enabled = true;

		if(back)
			foreach(var g in toEnableFirst)
				g.SetActive(false);

		if(back)
			foreach(var c in toEnableInit)
				c.SetActive(false);

		if(!back)
			foreach(var c in toEnableEnd)
				c.enabled = true;

		if(!back)
			foreach(var obj in objects) {
				var input = obj.GetComponent<InputObject>();
				if(input && !input.skipAutoEnabling)
					input.enabled = true;
			}

		if(!back)
			foreach(var obj in textObjects) {
				var input = obj.GetComponent<InputObject>();
				if(input && !input.skipAutoEnabling)
					input.enabled = true;
			}
	}

	public void goBack() {
		StopAllCoroutines();
		StartCoroutine(doAction(true));
	}
}
