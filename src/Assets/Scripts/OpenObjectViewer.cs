/*
 * Expands an ObjectViewer, defaulting to one on this object, and reports the Observe drag type.
 */
using UnityEngine;

public class OpenObjectViewer : AreaActionBase {

	public ObjectViewer target;

	public override InputHighlighterButton.DraggingType type {
		get {
			
			return InputHighlighterButton.DraggingType.Observe;
		}
	}

	public override void act ()
	{
		if (target == null) {

			target = GetComponent<ObjectViewer>();
		}

		target.expand();
	}
}
