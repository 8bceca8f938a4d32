/*
 * Leaves only the given button usable in the bar. It unselects that button, disables the input
 * components of every other bar button and records them as disabled, clears the active button,
 * then enables the extra inputs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceDeselectButton : SequenceAction {

	public BarDragInfo		bar;
	public ButtonInput		button;
	public InputObject[]	inputs;

	public override IEnumerator act (SwapScene scene) {
		button.unselect ();
		// A new list replaces any earlier disabled set rather than adding to it.
		bar.disabledButtons = new List<GameObject>();
		foreach (MyButton other in bar.buttons) {
			if (other.gameObject == button.gameObject) continue;

			bar.disabledButtons.Add (other.gameObject);
			InputObject[] actions = other.GetComponents<InputObject>();
			foreach (InputObject x in actions) {
				x.enabled = false;
			}
		}
		bar.setActiveButton (null);
		foreach (InputObject x in inputs) {
			x.enabled = true;
		}
		yield break;
	}

}
