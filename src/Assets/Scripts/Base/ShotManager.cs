/*
 * Subscribes to the media player's end event in Awake. When playback ends, it stops the movie and
 * destroys the shot camera's game object, so shotCamera must be assigned by then.
 */
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl), typeof(Renderer))]
public class ShotManager : MonoBehaviour {
    public Camera shotCamera;
    [HideInInspector]
    public Camera screenshotCamera;
    [HideInInspector]
    public ButtonShot button;
    protected MediaPlayerCtrl movie;
    protected bool init = false;

    protected void Awake() {
        movie = GetComponent<MediaPlayerCtrl>();
        movie.OnEnd += new MediaPlayerCtrl.VideoEnd(OnFinished);
    }

    protected void OnFinished() {
        movie.Stop();
        Destroy(shotCamera.gameObject);
    }
}
