/*
 * Makes this camera mirror another camera's projection and viewport settings every frame, with an
 * extra copy in Awake so they already match before the first render.
 */
using UnityEngine;

public class CopyCamera : MonoBehaviour {
public Camera cameraToCopy;

protected void Awake() {
	LateUpdate();
}

void LateUpdate () {
	GetComponent<Camera>().fieldOfView = cameraToCopy.fieldOfView;
	GetComponent<Camera>().nearClipPlane = cameraToCopy.nearClipPlane;
	GetComponent<Camera>().farClipPlane = cameraToCopy.farClipPlane;
	GetComponent<Camera>().orthographicSize = cameraToCopy.orthographicSize;
	GetComponent<Camera>().orthographic = cameraToCopy.orthographic;
	GetComponent<Camera>().aspect = cameraToCopy.aspect;
	GetComponent<Camera>().rect = cameraToCopy.rect;
}

}
