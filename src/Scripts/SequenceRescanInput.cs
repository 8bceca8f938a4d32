/*
 * Calls change on the GUI info object and finishes the step at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceRescanInput : SequenceAction {
public GUIInfo guiInfo;

public override IEnumerator act(SwapScene scene) {
	guiInfo.change();
	yield break;
}

}
