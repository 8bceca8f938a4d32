/*
 * Answers GUIState's accept query from the sibling ButtonRotation. acceptingClicks and
 * acceptingDrags are each checked unless Ignored: Actived passes while that mode is on, Inactived
 * while it is off, and either passing accepts.
 */
using UnityEngine;

[RequireComponent(typeof(ButtonRotation))]
public class ButtonRotationAccepter : MonoBehaviour, GUIState.IAccepter {
    public enum Value { Ignored, Actived, Inactived }

    public Value acceptingClicks;
    public Value acceptingDrags;
    protected ButtonRotation buttonRotation;

    bool GUIState.IAccepter.accepted() {
        if (buttonRotation == null)
            buttonRotation = GetComponent<ButtonRotation>();

        // Example: acceptingClicks = Inactived with no click action gives false == false, so the
        // query returns true.
        if (acceptingClicks != ButtonRotationAccepter.Value.Ignored && (acceptingClicks == ButtonRotationAccepter.Value.Actived) == buttonRotation.inClickAction)
            return true;

        if (acceptingDrags != ButtonRotationAccepter.Value.Ignored && (acceptingDrags == ButtonRotationAccepter.Value.Actived) == buttonRotation.inDragAction)
            return true;

        return false;
    }
}
