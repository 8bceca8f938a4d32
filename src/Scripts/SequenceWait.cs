/*
 * Holds the sequence, checking once per frame, until something sets terminated to true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceWait : SequenceAction {
[HideInInspector]
public bool terminated;

public override IEnumerator act(SwapScene scene) {
	while(!terminated) {
		yield return null;
	}
}

}
