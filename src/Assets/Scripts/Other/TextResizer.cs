/*
 * Resets the scale to one and measures the renderer's world width; if it exceeds maxHeight, x and
 * y are scaled by maxHeight/width, so a width of 20 with a limit of 10 halves both.
 */
using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class TextResizer : MonoBehaviour {
	public float maxHeight = 10f;
	public void setupSubStringMessage () {
		transform.localScale = Vector3.one;
		float width = GetComponent<Renderer> ().bounds.size.x;
		if (width > maxHeight) {
			Vector3 s = transform.localScale;
			s.x = s.x * (maxHeight / (width));
			s.y = s.y * (maxHeight / (width));
			transform.localScale = s;
		}
	}
}
