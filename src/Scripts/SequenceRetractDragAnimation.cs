/*
 * Retracts the given drag animation and completes at once without waiting for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceRetractDragAnimation : SequenceAction {
public DragAnimation dragAnimation;

public override IEnumerator act(SwapScene scene) {
	dragAnimation.retract();
	yield break;
}

}
