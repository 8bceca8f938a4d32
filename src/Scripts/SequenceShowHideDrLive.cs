/*
 * Calls enable or disable(false) on drLive, depending on activate, and finishes at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceShowHideDrLive : SequenceAction {
public HideDrLive drLive;
public bool activate;

public override IEnumerator act(SwapScene scene) {
	if(activate) {
		drLive.enable();
	}
	else {
		drLive.disable(false);
	}
	yield break;
}

}
