/*
 * Marks the help action as executed, then waits one frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceExecutedHelp : SequenceAction {

	public HelpAction		help;

	public override IEnumerator act (SwapScene scene) {
		help.executed = true;
		yield return null;
	}

}
