/*
 * When MediaPlayerCtrl reports the end of playback, sends swapWithMessage up the hierarchy. The
 * receiver is required, so Unity logs an error if none exists.
 */
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class SwapAfterVideo : MonoBehaviour {

    protected void Awake()
    {
        GetComponent<MediaPlayerCtrl>().OnEnd += finished;
    }

    protected void finished()
    {
        SendMessageUpwards("swapWithMessage");
    }
}
