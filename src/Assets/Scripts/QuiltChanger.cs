/*
 * Game that, when started, applies its ObjectViewerInfo quilt number to the QuiltManager and
 * removes itself from the slot.
 */
using UnityEngine;

public class QuiltChanger : Game {
	public QuiltManager quiltManager;

	protected ObjectViewerInfo info;

	protected void Awake() {
		info = GetComponent<ObjectViewerInfo>();
	}

	public override void start(SlotPositioningGames slotPositioning) {
		quiltManager.quilt = info.quiltNumber;
		slotPositioning.removeObject();
	}
}
