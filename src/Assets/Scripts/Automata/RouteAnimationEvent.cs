/*
 * Forwards each animation event raised on this object to an AnimationStateManager held elsewhere.
 */
using UnityEngine;


public class RouteAnimationEvent : MonoBehaviour {

	public AnimationStateManager stateManager;

	public void clipCall(UnityEngine.AnimationEvent evt) {
		stateManager.clipCall(evt);
	}

}
