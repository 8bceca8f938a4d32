/*
 * Each LateUpdate turns this object toward lookAt using the given up vector, optionally flipped
 * 180 degrees about its local Y axis. With onlyAtStart set, it disables itself after one run.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
	public Transform lookAt;
	public bool reverse=false;
	public Vector3 up = Vector3.up;
	public bool onlyAtStart = false;
	
	
	private void LateUpdate()
	{
		transform.LookAt(lookAt,up);
		if(reverse)
		{
			Quaternion rot=transform.rotation;
			rot=rot*Quaternion.AngleAxis(180.0f,Vector3.up);
			transform.rotation=rot;
		}
		enabled=enabled && !onlyAtStart;
	}
}
