/*
 * When an accessory-slot drag triggers it, it activates target and marks wait as terminated.
 */
using UnityEngine;

public class ShowObjectDragged : AreaActionBase {
	public GameObject target;
	public SequenceWait wait;
	public override InputHighlighterButton.DraggingType type { get { return InputHighlighterButton.DraggingType.SlotAccessories; } }
	
	public override void act() {
		target.SetActive(true);
		wait.terminated = true;
	}
}
