/*
 * Slides an object vertically between its starting y and the hidden reference's y along an easing
 * curve. Start places it open or closed. enable and disable start the slide. `completed` is false
 * while the object is moving, and `expanded` holds the last finished state.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
public class HideDrLive : MonoBehaviour {
    public EaserEase curve;
    public Transform hiddenReference;
    public float speed = 0.1f;
    public bool startClosed = true;
    public bool completed { get; protected set; }

    protected RectTransform rectTransform;
    protected float naturalPosition;
    protected float hiddenPosition;
    protected bool expanded;

    protected void Start() {
        naturalPosition = transform.position.y;
        hiddenPosition = hiddenReference.position.y;
        this.expanded = !startClosed;
        Vector3 pos = transform.position;
        pos.y = !expanded ? hiddenPosition : naturalPosition;
        transform.position = pos;
        completed = true;
    }
    public void enable() {
        // Ignored while already opening (still unexpanded and moving) or already open; a closing
        // slide is interrupted and restarted.
        if (!completed && !expanded) {
            return;
        }
        if (completed && expanded) {
            return;
        }
        completed = false;
        StopAllCoroutines();
        StartCoroutine(doExpansion(true));
    }
    public void disable(bool fast = false) {
        if (!completed && expanded) {
            // Ignored while closing or already closed; an opening slide is interrupted.
            return;
        }
        if (completed && !expanded) {
            return;
        }
        completed = false;
        StopAllCoroutines();
        StartCoroutine(doExpansion(false));
    }
    protected IEnumerator doExpansion(bool expand) {
        float startTime = Time.time;
        float t = 0;
        while (t <= 1) {
            // Waits one frame before the first position update.
            yield return false;
            // Duration is 1/speed seconds, so a speed of 0.1 takes 10 s.
            t = (Time.time - startTime) * this.speed;
            Vector3 pos = transform.position;
            // The curve runs from natural (0) to hidden (1); expanding feeds 1-t so it moves
            // toward natural. The clamp makes the last frame land exactly on the endpoint.
            pos.y = Easer.Ease(this.curve, this.naturalPosition, this.hiddenPosition, Mathf.Clamp01(expand ? 1 - t : t));
            transform.position = pos;
        }
        this.expanded = expand;
        completed = true;
    }
}
