/*
 * Turns from the rotation held when enabled toward facing target over duration seconds, and on a
 * camera with non-negative fov also blends the field of view toward fov.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour {

	public float duration;
	public Transform target;
	public float fov = -1;
	
	protected float startTime;
	protected Quaternion startRotation;
	protected float startFov;

	protected void OnEnable() {
		startTime = Time.time;
		startRotation = transform.rotation;
		if (GetComponent<Camera>() != null && fov >= 0)
			startFov = GetComponent<Camera>().fieldOfView;
	}
	
	protected void LateUpdate() {
		float t = (Time.time - startTime) / duration;
		// LookAt only supplies the end rotation; the blend below overwrites it, and Slerp clamps
		// t, so after duration the object simply tracks target.
		transform.LookAt(target);
		var endRotation = transform.rotation;
		transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
		if (GetComponent<Camera>() != null && fov >= 0)
			GetComponent<Camera>().fieldOfView = fov;
		if (GetComponent<Camera>() != null && fov >= 0)
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(startFov, fov, t);
	}
}
