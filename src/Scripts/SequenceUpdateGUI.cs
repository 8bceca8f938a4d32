/*
 * Calls update on the setup GUI and finishes the step at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceUpdateGUI : SequenceAction {
public SetupGUI gui;

public override IEnumerator act(SwapScene scene) {
	gui.update();
	yield break;
}

}
