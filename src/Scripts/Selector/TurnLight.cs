/*
 * A use-type area action that toggles the generated children's light and forces them to update;
 * sprite trigger actions reach it too.
 */
using UnityEngine;

public class TurnLight : AreaActionBase, TriggerActionSprite.Act {
	
	public GenerateChildren child;
	public ButtonDragInput button;
	public BarDragInfo bar;

	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Use;
		}
	}

	void TriggerActionSprite.Act.act() {
		act ();
	}

	public override void act(){
		child.lighted = !child.lighted;
		child.forceUpdate = true;
	}
}
