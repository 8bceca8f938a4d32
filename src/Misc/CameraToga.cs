/*
 * Plays the attached Animation's clips in turn, moving to the next entry in animations each time a
 * touch ends.
 */
using UnityEngine;
using System.Collections;

public class CameraToga : MonoBehaviour {

	public string[] animations;

	void Start () {
		StartCoroutine ("doAnim");
	}

	protected IEnumerator doAnim () {
		int i = 0;
		while (true) {
			while (Input.touches.Length==0) {
				yield return 1;
			}
			while (Input.touches.Length!=0) {
				yield return 1;
			}
			// The index is advanced before playing, so with three names the order is 1, 2, 0, 1
			// and so on.
			i += 1;
			i %= animations.Length;
			GetComponent<Animation>().Play (animations[i]);
		}
	}

}
