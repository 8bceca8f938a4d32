/*
 * Plays a song when the DragAnimation on the same object is dragged open. It disables dragging,
 * asks the character to stop crying, waits on the background audio, plays the clip and retracts
 * the animation over the clip's length. Once the audio has ended and the animation is closed,
 * dragging, crying and the peluche state are restored. deleted() disables input and reverts the
 * crying and state changes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(DragAnimation))]
[RequireComponent(typeof(DragGesture))]
public class DragAnimatonSong : MonoBehaviour
{
    public float startWait = 0.2f;
    public float endWait = 0.2f;
    public float minimumStopCrying = 3;
    public float maximumStopCrying = 30;
    public bool muteBackground = true;

    protected DragAnimation dragAnimation;
    protected DragGesture dragGesture;
    protected bool playing = false;
    protected CharacterBase characterBase;
    protected BackgroundAudio background;

    protected void Start()
    {
        dragAnimation = GetComponent<DragAnimation>();
        dragGesture = GetComponent<DragGesture>();
        background = Camera.main.GetComponent<BackgroundAudio>();
        characterBase = SwapScene.GetScene().GetComponentInChildren<CharacterBase>();
    }

    protected void instantiated()
    {
        GUISync gs = GetComponent<GUISync>();
        if (gs != null && gs.enabled)
            gs.updateSync();

        GetComponent<DragGesture>().enabled = true;
    }

    protected void draggedExpansion(bool expanded)
    {
        // Only an opening drag starts a song, and never while one is playing.
        if (!playing)
        {
            if (expanded)
                StartCoroutine(play());
        }
    }

    protected IEnumerator play()
    {
        playing = true;
        dragGesture.enabled = false;
        characterBase.stopCry(minimumStopCrying, maximumStopCrying, delegate()
        {
            changeState(true);
        });

        // Example: a 10 s clip with both waits at 0.2 asks the background for 10.4 s. The clip
        // then starts 0.2 s later, and the retract lasts 10.2 s.
        yield return new WaitForSeconds(background.waitForTime(startWait + GetComponent<AudioSource>().clip.length + endWait));

        yield return new WaitForSeconds(startWait);
        GetComponent<AudioSource>().Play();

        Debug.Log("retracting");
        dragAnimation.retract(false, GetComponent<AudioSource>().clip.length + endWait);

        // expanded turns false only when doAnimation ends and calls expandFast, so this waits for
        // both the sound and the retract.
        while (GetComponent<AudioSource>().isPlaying || dragAnimation.expanded)
        {
            yield return null;
        }

        dragGesture.enabled = true;
        changeState(false);

        characterBase.canStartCry();
        playing = false;
    }

    protected void deleted()
    {
        GetComponent<InputObject>().enabled = false;
        background.setTime(endWait);
        characterBase.cancelStopCry();
        changeState(false);
        SendMessageUpwards("rescanInputStackFast", SendMessageOptions.DontRequireReceiver);
        characterBase.canStartCry();
    }

    private void changeState(bool begin)
    {
        CharacterBase.State state = characterBase.state;
        // The state is written back only on a real change, and never while sleepNowActived is set.
        if (state.peluche != begin && !characterBase.sleepNowActived)
        {
            state.peluche = begin;
            characterBase.state = state;
        }
    }
}
