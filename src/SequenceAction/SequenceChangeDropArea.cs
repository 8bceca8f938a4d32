/*
 * Points the bar's dropArea at newArea and finishes immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceChangeDropArea : SequenceAction {

	public DropArea				newArea;
	public BarDragInfo			bar;

	public override IEnumerator act (SwapScene scene) {
		bar.dropArea = newArea;
		yield break;
	}

}
