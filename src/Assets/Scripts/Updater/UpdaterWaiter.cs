/*
 * Base for waits started by an Updater: start restarts the subclass coroutine doWaiter, and
 * finished stays false while it runs and becomes true afterwards.
 */
using UnityEngine;
using System.Collections;

public abstract class UpdaterWaiter : MonoBehaviour {
	public bool finished {
		get; protected set;
	}

	public void start () {
		StopAllCoroutines ();
		StartCoroutine (doWaiterHelper ());
	}

	protected IEnumerator doWaiterHelper () {
		finished = false;
		yield return StartCoroutine (doWaiter ());
		finished = true;
	}

	abstract protected IEnumerator doWaiter ();
}
