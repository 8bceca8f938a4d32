/*
 * At start, divides its local x and y by the parent's scale, then broadcasts the rect regeneration
 * message.
 */
using UnityEngine;

public class RepositionGUITexture : MonoBehaviour {
	
	protected void Start () {
		Vector3 p = transform.localPosition;
		Vector3 s = transform.parent.localScale;
		p.x = p.x / s.x;
		p.y = p.y / s.y;
		transform.localPosition = p;

		BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
	}
}
