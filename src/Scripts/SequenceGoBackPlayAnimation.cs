/*
 * Asks the scene's back stack to go back using a play animation, and waits while it is still
 * backing if wait is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceGoBackPlayAnimation : SequenceAction {
public PlayAnimation playAnimation;
public bool wait;

public override IEnumerator act(SwapScene scene) {
	SwapScene.GetScene().backStack.goBack(playAnimation);
	while(playAnimation.backing && wait) {
		yield return null;
	}
	yield break;
}

}
