/*
 * Holds the tuning values for swipes and directional drags, and exposes the most recently awakened
 * instance as current, which InputSpecialization.initialize reads.
 */
using UnityEngine;

public class InputOptions : MonoBehaviour {

    public float swipeMinimumTime = 0.1f;
    public float swipeMinimumSpeed = 0.5f;
    public float swipeLocalMinimumSpeed = 0.1f;
    public float swipeLocalWeightSpeed = 20;
    public float swipeLocalMaximumSpeed = 1;
    public float directionalDragMinimumTime = 0.1f;
    public float directionalDragMinimumStep = 0.05f;
    public float directionalDragCoerence = 0.95f;

    public static InputOptions current;

    protected void Awake()
    {
        current = this;
    }
}
