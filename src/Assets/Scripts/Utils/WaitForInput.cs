/*
 * Base for steps that wait for a tap or a finished drag before running action. While skipAnimation
 * is set, Update either hands over to successiveWait when changeWait agrees, or runs action once a
 * gesture has set canStop. The input object is enabled and disabled together with this component,
 * and activatedWait marks a wait that its predecessor switched on.
 */
using UnityEngine;

public abstract class WaitForInput : MonoBehaviour, TouchGesture.ITouchGesture, DragGesture.IDragGesture {
	[HideInInspector]
	public bool activatedWait = false;

	public WaitForInput successiveWait;

	public bool skipAnimation = true;
	public bool autoSkipAnimation = true;

	protected InputObject input;

	protected bool canStop = false;

	protected void OnEnable () {
		canStop = false;
		if (!input) {
			input = GetComponent<InputObject> ();
		}
		if (input) {
			input.enabled = true;
		}
		if (!activatedWait) {
			setWait ();
		}
	}

	protected void OnDisable () {
		if (!input) {
			input = GetComponent<InputObject> ();
		}
		if (input) {
			input.enabled = false;
		}
	}

	protected virtual bool changeWait () {
		return false;
	}

	protected virtual void setWait () {
		skipAnimation = autoSkipAnimation;
		if (!activatedWait) {
			// With no predecessor, autoSkipAnimation false disables the component at once; a
			// chained wait always listens.
			enabled = skipAnimation;
		} else {
			skipAnimation = true;
		}
		activatedWait = false;
	}

	protected void swapWait () {
		skipAnimation = false;
		activatedWait = false;
		enabled = false;
		if (successiveWait) {
			successiveWait.activatedWait = true;
			successiveWait.enabled = true;
			successiveWait.setWait ();
		}
	}

	protected abstract void action ();
	
	protected void Update () {
		if (!skipAnimation) {
			return;
		}
		if (changeWait () && successiveWait != null) {
			swapWait ();
		} else if (canStop) {
			action ();
			// Clearing skipAnimation makes action run only once per activation.
			skipAnimation = false;
		}
	}

	void TouchGesture.ITouchGesture.act () {
		canStop = true;
	}

	void DragGesture.IDragGesture.drag (DragGesture.DragInfo info) {
		if (info.stop) {
			canStop = true;
		}
	}
}
