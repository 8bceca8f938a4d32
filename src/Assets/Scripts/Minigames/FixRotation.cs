/*
 * Each LateUpdate, applies the starting local rotation as the world rotation and places the object
 * at tracked's position plus its starting local offset, taken in world space.
 */
using UnityEngine;

public class FixRotation : MonoBehaviour {
    public Transform tracked;
    protected Vector3 shift;
    protected Quaternion startRotation;

    protected void Awake() {
        startRotation = transform.localRotation;
        shift = transform.localPosition;
    }

    protected void LateUpdate() {
        transform.rotation = startRotation;
        transform.position = tracked.position + shift;
    }
}
