/*
 * Loads sceneName after a fresh touch. It first waits until no finger is down, then optionally
 * until dummy is active, then until a new touch arrives.
 */
using UnityEngine;
using System.Collections;

public class SwapSceneAfterTouch : SwapSceneAction {

	public string				sceneName;
	public GameObject			dummy;

	protected bool				swapping;

	protected override IEnumerator fadeIn () {
		// wait for no touch
		do { yield return 1; } while (swapScene.inputStack.touchCount != 0);
		if (dummy != null) {
			while (!dummy.activeSelf) {
				yield return 1;
			}
		}
		// wait touch
		do { yield return 1; } while (swapScene.inputStack.touchCount == 0);
		swapWithMessage ();
	}

	public void swapWithMessage () {
		// Because swapWithMessage is public, this flag makes sure a second call does not load the
		// scene again.
		if (swapping) return;
		swapping = true;
		if (swapScene.manager != null) {
			swapScene.manager.loadScene (sceneName);
		}
	}

}
