/*
 * Re-enables the back button's input and permits it during the tutorial, finishing at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequencePermitBackButton : SequenceAction {
public BackButton button;

public override IEnumerator act(SwapScene scene) {
	button.GetComponent<InputObject>().enabled = true;
	button.permitInTutorial = true;
	yield break;
}
}
