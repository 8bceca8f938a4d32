/*
 * When the scene reports it is completely shown and music is enabled in its GameData, schedules
 * the intro delay seconds ahead on the DSP clock and the loop to start anticipationTime before the
 * intro ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioLoopSimple : MonoBehaviour
{

    public string optionString = "game";

    public double delay = 2;

    public double anticipationTime;

    public AudioSource introClip;
    public AudioSource loopClip;

    protected bool startPlay;

    protected void sceneCompletelyShowed()
    {
        GameData data = SwapScene.GetScene(transform).data[optionString].data as GameData;
        if (data.withMusic && enabled && gameObject.activeSelf)
        {
            StartCoroutine(play());
        }
    }

    protected IEnumerator play()
    {
        // Both sources stay muted for one frame after scheduling, then are unmuted and rewound to
        // sample zero.
        introClip.mute = true;
        loopClip.mute = true;
        double normalizedDelay = AudioSettings.dspTime + delay;
        introClip.PlayScheduled(normalizedDelay);
        // With delay 2, a 30 s intro and anticipationTime 0.5, the loop starts 31.5 s after now.
        loopClip.PlayScheduled(normalizedDelay + introClip.clip.length - anticipationTime);
        yield return null;
        introClip.mute = false;
        loopClip.mute = false;
        introClip.timeSamples = 0;
        loopClip.timeSamples = 0;
    }

}
