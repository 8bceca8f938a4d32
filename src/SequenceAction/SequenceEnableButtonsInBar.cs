/*
 * Replaces the bar's disabled list with a copy of disabledButtons, calls setupActives(true),
 * clears the active button, and finishes at once.
 */
using UnityEngine;
using System.Collections;

public class SequenceEnableButtonsInBar : SequenceAction {

	public BarDragInfo		bar;

	public GameObject[]		disabledButtons;

	public override IEnumerator act (SwapScene scene) {
		bar.disabledButtons = new System.Collections.Generic.List<GameObject> (disabledButtons);
		bar.setupActives (true);
		bar.activeButton = null;
		yield break;
	}

}
