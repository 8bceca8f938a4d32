/*
 * Starts the MediaPlayerCtrl movie and then, if one exists on the same object, its AudioSource,
 * from a Start coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class AudioVideoPlay : MonoBehaviour {
    protected MediaPlayerCtrl movie;

    protected void Awake() {
        movie = GetComponent<MediaPlayerCtrl> ();
    }

    protected IEnumerator Start() {
        // The two yields put off playback by two frames after Start begins.
        yield return null;
        yield return null;

        movie.Play();

        AudioSource audio = GetComponent<AudioSource>();
        if (audio != null)
            audio.Play();
    }
}
