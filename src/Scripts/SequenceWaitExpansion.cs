/*
 * Waits frame by frame until objectRectractShow is called, which ends the step whichever viewer is
 * passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceWaitExpansion : SequenceAction {
protected bool terminated;

public void objectRectractShow(ObjectViewer viewer) {
	terminated = true;
}

public override IEnumerator act(SwapScene scene) {
	while(!terminated) {
		yield return null;
	}
}

}
