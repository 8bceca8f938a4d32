/*
 * Switches lookAt to the configured field of view and ends the waiting sequence step.
 */
using UnityEngine;

public class LookAtBaby : AreaActionBase {

	public SmoothLookAt lookAt;
	public SequenceWait wait;
	public float fov = 30f;

	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Observe;
		}
	}

	public override void act ()
	{
		lookAt.enabled = false;
		lookAt.fov = fov;
		lookAt.enabled = true;
		
		wait.terminated = true;
	}
}
