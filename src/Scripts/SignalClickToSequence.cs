/*
 * Forwards a click to the sequence step, starting its camera movements.
 */
using UnityEngine;

public class SignalClickToSequence : MonoBehaviour {
public SequenceCameraMovements action;

public void clickAction() {
	action.startMovements();
}
}
