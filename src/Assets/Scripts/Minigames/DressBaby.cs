/*
 * Moves the child into a dressing spot around a play animation. startPlayAnimation sets goDressing
 * from the dressing flag or a current illness objective. The forward end then runs dress if
 * goDressing or nextFast is set. The reverse start locks playAnimation and runs back, which
 * unlocks it at the end. In the tutorial, dress only deletes the ciucci and back only reparents
 * the child and unlocks.
 */
using UnityEngine;
using System.Collections;

public class DressBaby : MonoBehaviour {
    public bool dressing = false;
    public bool followObjective = true;
    public float fadeTime = 1.0f;
    public Transform child;
    public Transform target;
    public Transform backTarget;
    public FullscreenFade fadeCamera;
    public Ciuccio[] ciucci;
    public GameObject[] objectsToEnable;
    public Objective washObjective;
    public PlayAnimation playAnimation;
    public IllnessObjective illnessObjective;
    /// <summary>
    /// Taken from playAnimation at each forward end and read again by the next startPlayAnimation.
    /// </summary>
    protected bool nextFast = false;
    protected bool goDressing = false;

    protected void endPlayAnimation(bool reverse) {
        if (followObjective) {
            // With followObjective, dressing is recomputed on each call as the opposite of
            // washObjective.current.
            dressing = !washObjective.current;
        }
        if (!reverse) {
            nextFast = playAnimation.nextFast;
        }
        // The reverse end never dresses; startPlayAnimation handles the return.
        if (!(goDressing || nextFast) || reverse) {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(dress());
    }

    protected void startPlayAnimation(bool reverse) {
        if (followObjective) {
            dressing = !washObjective.current;
        }
        goDressing = dressing || illnessObjective.current;
        if (!(goDressing || nextFast)) {
            return;
        }
        // Only the reverse start sends the child back; the lock holds playAnimation until back
        // finishes.
        if (reverse) {
            playAnimation.locked = true;
        } else {
            return;
        }
        returnBack();
    }

    public void returnBack() {
        StopAllCoroutines();
        StartCoroutine(back());
    }

    protected IEnumerator fade(bool fadeIn = true) {
        float startTime = Time.time;
        while (true) {
            yield return null;
            float f = Mathf.Clamp((Time.time - startTime) / fadeTime, 0.0f, 1.0f);
            if (!fadeIn) {
                f = Mathf.Clamp(1.0f - f, 0.0f, 1.0f);
            }
            fadeCamera.factor = f;
            if (f >= 1.0f && fadeIn || f <= 0.0f && !fadeIn) {
                break;
            }
        }
    }

    protected IEnumerator dress() {
        Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();
        foreach (Ciuccio c in ciucci) {
            c.delete();
        }
        if (!sequence.tutorial) {
            // When the animation skips ahead fast, the fade-in is skipped but the fade-out still
            // runs.
            if (!playAnimation.nextFast) {
                yield return StartCoroutine(fade(true));
            }
            child.parent = target;
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            CharacterBase characterBase = child.GetComponentInChildren<CharacterBase>();
            CharacterBase.State state = characterBase.state;
            state.dressing = true;
            characterBase.state = state;
            characterBase.setupAnimationNow(false);
            foreach (GameObject g in objectsToEnable) {
                g.SetActive(true);
            }
            yield return StartCoroutine(fade(false));
        }
    }

    protected IEnumerator back() {
        Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();
        if (!sequence.tutorial) {
            yield return StartCoroutine(fade(true));
            foreach (GameObject g in objectsToEnable) {
                g.SetActive(false);
            }
        }
        // The child goes back to backTarget even in the tutorial.
        child.parent = backTarget;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        if (!sequence.tutorial) {
            CharacterBase characterBase = child.GetComponentInChildren<CharacterBase>();
            CharacterBase.State state = characterBase.state;
            state.dressing = false;
            characterBase.state = state;
            characterBase.setupAnimationNow(false);
            characterBase.goAwake(false, state);
        }
        if (!sequence.tutorial) {
            yield return StartCoroutine(fade(false));
        }
        // Released in every case, matching the lock set in startPlayAnimation.
        playAnimation.locked = false;
    }
}
