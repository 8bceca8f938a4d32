/*
 * Sets behaviour.enabled to enable and finishes in the same frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceEnableDisable : SequenceAction {

	public MonoBehaviour			behaviour;
	public bool						enable;

	public override IEnumerator act (SwapScene scene) {
		behaviour.enabled = enable;
		yield break;
	}

}
