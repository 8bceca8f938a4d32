/*
 * Links every ButtonRotationDrag found on this object or its children to the configured
 * ButtonRotation.
 */
using UnityEngine;

public class ButtonRotationOperation : GenerateChildrenOperation {
    public ButtonRotation rotation;

    public override void operate() {
        ButtonRotationDrag[] drags = GetComponentsInChildren<ButtonRotationDrag>();

        foreach (var drag in drags) {
            drag.rotation = rotation;
        }
    }
}
