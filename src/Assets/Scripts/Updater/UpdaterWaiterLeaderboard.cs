/*
 * Refreshes the leaderboard through the scene's play games service and shows updatingObjects while
 * it loads. Child text syncers and bookText are notified before and after each refresh. After the
 * first run, doUpdate repeats every updateTime seconds.
 */
using UnityEngine;
using System.Collections;

public class UpdaterWaiterLeaderboard : UpdaterWaiter {
	public SwapScene scene;

	public BookText bookText;
	public Updater[] updaters;

	public PlayGames playGames {
		get {
			return scene.playGames;
		}
	}

	public GameObject[] updatingObjects;

	public bool error {
		get; protected set;
	}

	protected override IEnumerator doWaiter () {
		// Stopping by name only reaches a coroutine that was started by name, which is why update
		// is always started with a string.
		StopCoroutine ("update");
		CancelInvoke ();
		InvokeRepeating ("doUpdate", updateTime, updateTime);
		foreach (SyncronizeTextWithLeaderboard s in GetComponentsInChildren <SyncronizeTextWithLeaderboard>(true)) {
			s.updating ();
		}
		bookText.resetFrames ();
		bookText.update ();
		foreach (GameObject o in updatingObjects) {
			o.SetActive (true);
		}
		yield return StartCoroutine ("update");
	}
	protected bool updating;
	protected void doUpdate () {
		// updating stops a scheduled refresh from starting while another is still running.
		if (!updating) {
			StartCoroutine ("update");
		}
	}
	protected IEnumerator update () {
		updating = true;
		yield return StartCoroutine (playGames.refreshLeaderboard ((string err) => {
			// An error counts only if the service is still connected, so a failure while offline
			// leaves error false.
			error = (err != null && playGames.isConnected ());
		}));
		foreach (GameObject o in updatingObjects) {
			o.SetActive (false);
		}
		foreach (SyncronizeTextWithLeaderboard s in GetComponentsInChildren <SyncronizeTextWithLeaderboard>(true)) {
			s.waiterCompleted ();
		}
		yield return null;
		bookText.resetFrames ();
		bookText.update ();
		updating = false;
	}

	public float updateTime = 60f;
}
