/*
 * Copies the single skipTransparence value onto every listed button, then waits one frame before
 * the sequence continues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceChangeButtonsTransparenceStatus : SequenceAction {

	public MyButton[]					buttons;
	public bool							skipTransparence;

	#region implemented abstract members of SequenceAction

	public override IEnumerator act (SwapScene scene) {
		foreach (MyButton button in buttons) {
			button.skipTransparence = skipTransparence;
		}
		yield return null;
	}

	#endregion
}
