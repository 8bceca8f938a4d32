/*
 * Disables the listed behaviours, then over duration seconds eases a transform toward zero
 * position, unit scale and identity rotation, and can ease a camera's field of view toward
 * targetFov.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceResetTrasformations : SequenceAction {
public Transform resetted;
public float duration = 0.2f;
public bool resetPosition;
public bool resetScale;
public bool resetRotation = true;
public Camera resetCamera;
public float targetFov = 60;
public MonoBehaviour[] disableBehaviours;

public override IEnumerator act(SwapScene scene) {
	foreach(MonoBehaviour beh in disableBehaviours)
		beh.enabled = false;
	Vector3 startingPosition = resetted.localPosition;
	Vector3 startingScale = resetted.localScale;
	Quaternion startingRotation = resetted.localRotation;
	float startingFov = targetFov;
	if(resetCamera != null)
		startingFov = resetCamera.fieldOfView;
	float startingTime = Time.time;
	while(true) {
		// On the last frame t passes 1; Lerp and Slerp clamp it, so the final values land exactly
		// on the targets.
		float t = (Time.time - startingTime) / duration;
		if(resetPosition)
			resetted.localPosition = Vector3.Lerp(startingPosition, Vector3.zero, t);
		if(resetScale)
			resetted.localScale = Vector3.Lerp(startingScale, Vector3.one, t);
		if(resetRotation)
			resetted.localRotation = Quaternion.Slerp(startingRotation, Quaternion.identity, t);
		if(resetCamera != null) {
			resetCamera.fieldOfView = Mathf.Lerp(startingFov, targetFov, t);
		}
		yield return null;
		// Checked after the yield, so the frame where t reaches 1 is applied before the loop ends;
		// with a duration of 0.2 it runs about 0.2 seconds plus one frame.
		if(t >= 1)
			break;
	}
}

}
