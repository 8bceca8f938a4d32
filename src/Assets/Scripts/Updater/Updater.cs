/*
 * Triggers refreshes on its children and tracks whether they have had updateFrames frames to
 * settle. update broadcasts refresh, starts the optional waiter and restarts the frame count, and
 * LateUpdate counts up to the cap that updateDone checks.
 */
using UnityEngine;

public class Updater : MonoBehaviour {
	public MonoBehaviour[] updaterControls;

	protected int framesDone = 0;

	public int updateFrames = 1;

	public UpdaterWaiter waiter;
	
	protected void OnEnable () {
		framesDone = 0;
	}

	public void tryFastUpdate () {
		bool updated = false;
		foreach (MonoBehaviour behaviour in updaterControls) {
			UpdaterControl control = (UpdaterControl)behaviour;
			if (control.updated ()) {
				control.updateValue ();
				updated = true;
			}
		}
		if (updated) {
			BroadcastMessage ("refresh", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void update () {
		if (waiter != null) {
			waiter.start ();
		}
		framesDone = 0;
		enabled = true;
		BroadcastMessage ("refresh", SendMessageOptions.DontRequireReceiver);
	}

	protected void LateUpdate () {
		if (++framesDone >= updateFrames) {
			framesDone = updateFrames;
		}
	}

	public bool updateDone () {
		// An inactive object never counts frames, so it is reported as done.
		if (!gameObject.activeSelf) {
			return true;
		}
		return framesDone >= updateFrames;
	}
}
