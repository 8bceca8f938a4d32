/*
 * Sets the hug baby to sleep and copies the configured minimum and maximum stop-crying values onto
 * it, then finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceSetupHug : SequenceAction {
public HugBaby hugBaby;
public float minimumStopCrying = 3;
public float maximumStopCrying = 30;

public override IEnumerator act(SwapScene scene) {
	hugBaby.sleep = true;
	hugBaby.minimumStopCrying = minimumStopCrying;
	hugBaby.maximumStopCrying = maximumStopCrying;
	yield break;
}

}
