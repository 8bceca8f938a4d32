/*
 * Scales its y by the screen aspect ratio at start, then broadcasts the rect and pushable setup
 * messages to itself and its children.
 */
using UnityEngine;

public class SetupGuiTexture : MonoBehaviour {
	
	protected void Start () {
		Vector3 s = transform.localScale;
		s.y = s.y * (float)Screen.width/(float)Screen.height;
		transform.localScale = s;

		BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("setupPushable", SendMessageOptions.DontRequireReceiver);
	}
}
