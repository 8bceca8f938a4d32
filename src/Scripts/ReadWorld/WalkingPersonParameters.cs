/*
 * Values that WalkingPerson.initialize copies from itself or its parent objects.
 */
using UnityEngine;

public class WalkingPersonParameters : MonoBehaviour {
    public float time;
    public float distanceMultiplier = 1;
}
