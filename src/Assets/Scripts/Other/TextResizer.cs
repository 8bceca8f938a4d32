using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class TextResizer : MonoBehaviour {
	public float maxHeight = 10f;
	public void setupSubStringMessage () {
		transform.localScale = Vector3.one;
		float temp = GetComponent<Renderer> ().bounds.size.x;
		if (temp > maxHeight) {
			Vector3 s = transform.localScale;
			s.x = s.x * (maxHeight / (temp));
			s.y = s.y * (maxHeight / (temp));
			transform.localScale = s;
		}
	}
}
