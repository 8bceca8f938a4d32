/*
 * On a touch gesture, sends ButtonClicked up this object's transform hierarchy to parent handlers.
 */
using UnityEngine;

public class NextSlide : MonoBehaviour, TouchGesture.ITouchGesture {

	void TouchGesture.ITouchGesture.act ()
	{
		SendMessageUpwards ("ButtonClicked");
	}
}
