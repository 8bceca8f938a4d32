/*
 * Drives a FullscreenFade factor over fadeTime seconds, after first skipping skipFrames frames.
 * Fading in moves the factor from 1 down to 0, and fading out moves it from 0 up to 1. Either
 * direction can be turned off by its flag.
 */
using UnityEngine;
using System.Collections;


public class FadeScene : SwapSceneAction
{

	public int skipFrames;


	public FullscreenFade fadeEffect;

	public bool fadeInFadeIn = true;
	public bool fadeInFadeOut = true;

    public float fadeTime = 2f;

	public override IEnumerator fade(bool isFadeIn) {

		if ( (isFadeIn && !fadeInFadeIn) || (!isFadeIn && !fadeInFadeOut) ) {
			yield return null;
		} else {
			if (isFadeIn) {
				// The factor starts at the fade-in's initial value of 1, so the skipped frames
				// show that state.
				fadeEffect.factor = 1f;
			} 

			for (int i = 0; i < skipFrames; i++) {
				// A non-null yield makes SwapScene's runner wait one frame before resuming.
				yield return 1;
			}

			float baseTime = Time.time;
			do
			{

				yield return 1;
				// With fadeTime 2 and 0.5 s elapsed, the factor is 0.25 when fading out and 0.75
				// when fading in. The clamp caps the last frame's overshoot.
				float factor = (Time.time - baseTime) / fadeTime;
				if (isFadeIn)
				{
					factor = 1f - factor;
				}

				factor = Mathf.Clamp(factor, 0f, 1f);

				fadeEffect.factor = factor;

			}
			while ((Time.time - baseTime) <= fadeTime);
		}

        // This broadcast still runs when the fade-in itself was turned off.
        if (isFadeIn) {
            BroadcastMessage("sceneCompletelyShowed", SendMessageOptions.DontRequireReceiver);
        }
	}

}
