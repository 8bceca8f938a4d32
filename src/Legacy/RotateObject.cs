/*
 * Spins at eulerAngles degrees per second, restarting from no local rotation whenever enabled.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {

	public Vector3 eulerAngles = new Vector3(0f, 10f, 0f);

	protected void OnEnable(){
		transform.localRotation = Quaternion.identity;
	}
	
	protected void Update () {
		transform.Rotate(eulerAngles*Time.deltaTime);
	}
}
