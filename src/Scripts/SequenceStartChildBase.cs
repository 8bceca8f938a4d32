/*
 * Enables the first CharacterBase found on the child transform or its descendants, finishing
 * immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceStartChildBase : SequenceAction {
public Transform child;

public override IEnumerator act(SwapScene scene) {
	child.GetComponentInChildren<CharacterBase>().enabled = true;
	yield break;
}

}
