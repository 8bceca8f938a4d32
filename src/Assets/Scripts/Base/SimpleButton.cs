/*
 * Turns a touch gesture into an ActionSelected message sent to this object's components, with no
 * error if none handles it.
 */
using UnityEngine;

public class SimpleButton : MonoBehaviour, TouchGesture.ITouchGesture {
    void TouchGesture.ITouchGesture.act()
    {
        SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
    }
}
