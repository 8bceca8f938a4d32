/*
 * Blends from the rotation held when enabled toward facing target plus an extra Euler turn of
 * rotateX, rotateY and rotateZ, over duration seconds, optionally blending camera fov too.
 */
using UnityEngine;

public class SmoothRotate : MonoBehaviour {

	public float duration;
	public Transform target;
	public float fov = -1;
	public float rotateX, rotateY, rotateZ;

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
		// Example: duration 2, one second after enabling t is 0.5; Slerp and Lerp clamp it past 1.
		float t = (Time.time - startTime) / duration;
		transform.LookAt(target);
		var additionalRotation = Quaternion.Euler(rotateX, rotateY, rotateZ);
		transform.rotation = Quaternion.Slerp(startRotation, transform.rotation * additionalRotation, t);
		if (GetComponent<Camera>() != null && fov >= 0)
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(startFov, fov, t);
	}
}
