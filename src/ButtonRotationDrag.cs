/*
 * Drag-type area action that passes each drag straight to its linked ButtonRotation's
 * doDragAction.
 */
using UnityEngine;

public class ButtonRotationDrag : AreaActionBase {
    public ButtonRotation rotation;

    public override InputHighlighterButton.DraggingType type {
        get {
            return InputHighlighterButton.DraggingType.Observe;
        }
    }

    public override void act() { // dragAction
        rotation.doDragAction();
    }
}
