/*
 * Turns on the chosen hug-baby input permissions; each flag only ever enables, so unset flags
 * leave the current state as it is.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceHugBabyInputChanges : SequenceAction {
public InputHugBaby input;
public bool enable;
public bool enableStop;
public bool enableStopCrying;

public override IEnumerator act(SwapScene scene) {
	if(enable)
		input.enabled = true;
	if(enableStop)
		input.canStop = true;
	if(enableStopCrying)
		input.canStopCrying = true;
	yield return null;
}
}
