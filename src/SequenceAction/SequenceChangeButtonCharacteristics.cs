/*
 * Applies clickable and draggable to one button, calls setupActions, optionally unselects the
 * button, and finishes in the same frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceChangeButtonCharacteristics : SequenceAction {

	public ButtonInput			button;
	public bool					clickable;
	public bool					draggable;
 	public bool					unselect;

	public override IEnumerator act (SwapScene scene) {
		button.clickable = clickable;
		button.draggable = draggable;
		button.setupActions ();
		if (unselect) {
			button.unselect ();
		}
		yield break;
	}
}
