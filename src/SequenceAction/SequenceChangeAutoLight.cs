/*
 * Sets the autolight flag on the given GenerateChildren and finishes at once.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeAutoLight : SequenceAction {

	public GenerateChildren				child;
	public bool							autoLight;

	public override IEnumerator act (SwapScene scene) {
		child.autolight = autoLight;
		yield break;
	}

}
