using UnityEngine;

// Points of a drag path, in the local space of the object that holds them.
public class BonePositionInformations : MonoBehaviour
{
	public Vector3[] positions = new Vector3[0];
}
