/*
 * Describes one input mode as lists of behaviours, objects and drag buttons to switch. activate
 * applies the lists and deactivate applies them inverted. Each call rebuilds both bars'
 * disabledButtons lists from scratch, so only this profile's off buttons are listed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(InputManager))]
public class InputProfile : MonoBehaviour {
    public InputManager.Type profileType;
    public MonoBehaviour[] behavioursToEnable;
    public MonoBehaviour[] behavioursToDisable;
    public GameObject[] objectsToEnable;
    public GameObject[] objectsToDisable;
    public BarDragInfo barLeft;
    public BarDragInfo barRight;
    public ButtonDragInput[] buttonsToEnableLeft;
    public ButtonDragInput[] buttonsToDisableLeft;
    public ButtonDragInput[] buttonsToEnableRight;
    public ButtonDragInput[] buttonsToDisableRight;

    /// <summary>
    /// Always unselects the button. Enabling simply means leaving it off the bar's disabled list.
    /// </summary>
    protected void setButton(ButtonDragInput button, BarDragInfo bar, bool enable) {
        button.unselect();
        if (!enable) bar.disabledButtons.Add(button.gameObject);
    }

    public void activate(bool fast = false) {
        foreach (MonoBehaviour b in behavioursToEnable) {
            b.enabled = true;
        }
        foreach (MonoBehaviour b in behavioursToDisable) {
            b.enabled = false;
        }
        // The lists are replaced before buttons are added, so entries from another profile don't
        // remain.
        barLeft.disabledButtons = new List<GameObject>();
        barRight.disabledButtons = new List<GameObject>();
        foreach (GameObject o in objectsToEnable) {
            o.SetActive(true);
        }
        foreach (GameObject o in objectsToDisable) {
            o.SetActive(false);
        }
        foreach (ButtonDragInput b in buttonsToEnableLeft) {
            setButton(b, barLeft, true);
        }
        foreach (ButtonDragInput b in buttonsToDisableLeft) {
            setButton(b, barLeft, false);
        }
        foreach (ButtonDragInput b in buttonsToEnableRight) {
            setButton(b, barRight, true);
        }
        foreach (ButtonDragInput b in buttonsToDisableRight) {
            setButton(b, barRight, false);
        }
        // After the lists are set, neither bar keeps an active button.
        barLeft.setActiveButton(null);
        barRight.setActiveButton(null);
    }
    public void deactivate() {
        foreach (MonoBehaviour b in behavioursToEnable) {
            b.enabled = false;
        }
        foreach (MonoBehaviour b in behavioursToDisable) {
            b.enabled = true;
        }
        foreach (GameObject o in objectsToEnable) {
            o.SetActive(false);
        }
        foreach (GameObject o in objectsToDisable) {
            o.SetActive(true);
        }
        barLeft.disabledButtons = new List<GameObject>();
        barRight.disabledButtons = new List<GameObject>();
        // The roles swap here: the to-enable buttons are listed as disabled and the to-disable
        // buttons are freed.
        foreach (ButtonDragInput b in buttonsToEnableLeft) {
            setButton(b, barLeft, false);
        }
        foreach (ButtonDragInput b in buttonsToDisableLeft) {
            setButton(b, barLeft, true);
        }
        foreach (ButtonDragInput b in buttonsToEnableRight) {
            setButton(b, barRight, false);
        }
        foreach (ButtonDragInput b in buttonsToDisableRight) {
            setButton(b, barRight, true);
        }
    }
}
