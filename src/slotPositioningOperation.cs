/*
 * Finds the first child Reference, inactive ones included, whose number equals reference, and
 * gives its SlotPositioningGames the viewer.
 */
using UnityEngine;

public class slotPositioningOperation : GenerateChildrenOperation {
	public ObjectViewer viewer;
	public ButtonDragInput button;
	public BarDragInfo bar;
	public int reference;

	public override void operate() {
		Reference realRef = null;

		foreach(var currentRef in GetComponentsInChildren<Reference>(true)) {
			if (currentRef.reference == reference) {
				realRef = currentRef;
				break;
			}
		}

		var slidingObject = realRef.GetComponent<SlotPositioningGames>();
		slidingObject.viewer = viewer;
	}
}
