/*
 * Plays the attached Animation's default clip when the instantiated message arrives.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class StartAnimationInInstance : MonoBehaviour {
	protected void instantiated() {
        GetComponent<Animation>().Play();
    }
}
