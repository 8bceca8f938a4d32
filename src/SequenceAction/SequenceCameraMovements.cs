/*
 * Holds the sequence until startMovements is called, then continues one frame later.
 */
using UnityEngine;
using System.Collections;

public class SequenceCameraMovements : SequenceAction {

	bool							started;

	#region implemented abstract members of SequenceAction

	public void startMovements () {
		// started is never reset, so later runs of act pass straight through.
		started = true;
	}

	public override IEnumerator act (SwapScene scene) {
		while (!started) {
			yield return null;
		}
		yield return null;
	}

	#endregion
}
