/*
 * Expands an ObjectViewer, defaulting to one on this object, and reports the drag type set in
 * draggingType.
 */
using UnityEngine;

public class OpenViewer : AreaActionBase {

	public ObjectViewer viewer;
	public InputHighlighterButton.DraggingType draggingType = InputHighlighterButton.DraggingType.Use;

	public override InputHighlighterButton.DraggingType type {
		get {

			return draggingType;
		}
	}

	public override void act ()
	{
		if (viewer == null) {
			
			viewer = GetComponent<ObjectViewer>();
		}

		viewer.expand();
	}
}
