/*
 * On fade-in, activates each direct child object, then broadcasts sceneCompletelyLoaded to this
 * object and its descendants.
 */
using UnityEngine;
using System.Collections;

public class EnableInScene : SwapSceneAction {

    protected override IEnumerator fadeIn()
    {
		foreach (Transform c in transform) {
            c.gameObject.SetActive(true);
        }
        // SwapScene's runner resumes a null yield in the same frame, so the broadcast follows
        // immediately.
        yield return null;
        BroadcastMessage("sceneCompletelyLoaded", SendMessageOptions.DontRequireReceiver);
    }

}
