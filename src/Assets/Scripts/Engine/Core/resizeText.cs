using UnityEngine;

// The rect of a text on the screen and its look: generateRect measures the text's screen rect from its renderer,
// changeTexture shows the active or the normal texture while updateMesh allows it.
[RequireComponent(typeof(Renderer))]
public class resizeText : MonoBehaviour
{
	public Texture normalTexture;
	public Texture activeTexture;
	public Camera referenceCamera;
	public bool updateMesh = true;

	public Rect rect { get; protected set; }

	public void generateRect(bool fast)
	{
		Camera cam = referenceCamera != null ? referenceCamera : Camera.main;
		if (cam == null)
			return;
		Bounds b = GetComponent<Renderer>().bounds;
		Vector3 min = cam.WorldToScreenPoint(b.min), max = cam.WorldToScreenPoint(b.max);
		rect = Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
	}

	public void changeTexture(bool active, bool fast)
	{
		if (!updateMesh)
			return;
		Texture texture = active ? activeTexture : normalTexture;
		if (texture != null)
			GetComponent<Renderer>().material.mainTexture = texture;
	}
}
