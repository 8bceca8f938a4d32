/*
 * Sets world z to the given order plus correction, keeping x and y.
 */
using UnityEngine;

public class SetupOrder : MonoBehaviour {
//Inspector
public float correction;

public void setOrder(float o) {
	transform.position = new Vector3(transform.position.x , transform.position.y , o + correction );
}
}
