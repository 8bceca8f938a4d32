/*
 * Retracts the given object viewer and completes at once without waiting for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceRetractObjectViewer : SequenceAction {
public ObjectViewer objectViewer;

public override IEnumerator act(SwapScene scene) {
	objectViewer.retract();
	yield break;
}

}
