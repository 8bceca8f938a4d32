/*
 * Expands or contracts a bar, and optionally a second bar, then can wait for the bar to report the
 * change through barExpansion. When a hand is set, that report starts the hand animation instead
 * of setting ended. With waitEnd, the hand is stopped once act finishes waiting.
 * skipFirstExpansion skips the animation and starts the hand at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceExpandBar : SequenceAction {

	public BarDragInfo		bar;
	public BarDragInfo		additionalBar;
	public bool				contract;

	public HandMovements	hand;

	[HideInInspector]
	public bool				ended;
	public bool				waitEnd;
	public bool				skipFirstExpansion;
	public bool				waitPreviousBar;

	#region implemented abstract members of SequenceAction

	public override IEnumerator act (SwapScene scene) {
		ended = false;
		if (waitPreviousBar) {
			// Waits until the bar is in the state the move starts from: 1 before contracting, 0
			// before expanding.
			while (bar.expansion != (contract ? 1 : 0)) {
				yield return null;
			}
		}
		if (hand != null || waitEnd) {
			bar.receiver = this;
		}
		if (!skipFirstExpansion) {
			bar.animate (contract);
			if (additionalBar != null) {
				additionalBar.animate (contract);
			}
		} else {
			hand.startAnimation ();
		}
		while (waitEnd && !ended) {
			yield return null;
		}
		if (waitEnd && hand != null) {
			hand.stopAnimation ();
		}
		else yield return null;
	}

	#endregion

	protected void barExpansion (bool expanded) {
		if (bar == null) return;
		if (bar.receiver == null) return;
		// Reports meant for another receiver, and reports of the state opposite to the target, are
		// ignored.
		if (bar.receiver.GetInstanceID () != GetInstanceID ()) return;
		if (expanded == contract) return;

		bar.receiver = null;
		if (hand == null) {
			ended = true;
		} else {
			hand.startAnimation ();
		}
	}

}
