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
			rot.w=-1.0f;
			transform.rotation=rot;
		}
		enabled=enabled && !onlyAtStart;
	}
}
