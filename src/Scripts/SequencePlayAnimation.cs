/*
 * Plays a clip at a given speed, or the default animation when no clip is set, and can wait for
 * the clip's length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequencePlayAnimation : SequenceAction {
public Animation target;
public AnimationClip clip;
public float speed = 1;
public bool wait;

public override IEnumerator act(SwapScene scene) {
	if(clip == null) {
		target.Play();
	}
	else {
		target.Play(clip.name);
	}
	if(clip != null) {
		target[clip.name].speed = speed;
		// A negative speed plays backwards, so playback starts from the end.
		if(speed < 0) {
			target[clip.name].normalizedTime = 1.0f;
		}
	}
	if(clip != null && wait)
		yield return new WaitForSeconds(clip.length);
}

}
