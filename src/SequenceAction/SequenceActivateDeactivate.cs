/*
 * Sets gameObj active or inactive according to activate, and finishes in the same frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceActivateDeactivate : SequenceAction {

	public GameObject		gameObj;
	public bool				activate;

	#region implemented abstract members of SequenceAction

	public override IEnumerator act (SwapScene scene) {
		gameObj.SetActive (activate);
		yield break;
	}

	#endregion
}
