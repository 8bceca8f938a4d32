/*
 * Each LateUpdate sets the rotation to Euler(rotation) times a look rotation toward lookAt, with
 * its up vector pointing at lookAtUp, times Euler(correctionRotation). With onlyAtStart set, it
 * disables itself after one run.
 */
using UnityEngine;

public class RotatedLookAt : MonoBehaviour
{
	public Transform lookAt;
	public Transform lookAtUp;
	public Vector3 rotation = Vector3.zero;
	public Vector3 correctionRotation = Vector3.zero;
	public bool onlyAtStart = false;


	private void LateUpdate()
	{
		var rot = Quaternion.Euler(rotation);
		rot *= Quaternion.LookRotation(lookAt.position - transform.position, lookAtUp.position - transform.position);
		rot *= Quaternion.Euler(correctionRotation);
		transform.rotation = rot;
		enabled=enabled && !onlyAtStart;
	}
}
