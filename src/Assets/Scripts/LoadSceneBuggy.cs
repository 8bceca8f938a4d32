/*
 * Forwards ActionSelected to buggyMover.swapScene, unless this component is disabled.
 */
using UnityEngine;

public class LoadSceneBuggy : MonoBehaviour {
	public BuggyMover buggyMover;

	protected void Start() {
		
	}

	public void ActionSelected() {
		if (!enabled) {
			return;
		}
		buggyMover.swapScene();
	}
}
