using UnityEngine;

/* This class sets the position of a transform into the position of other transform. */
public class FollowPosition : MonoBehaviour {
	public Transform baseObject;
	public Vector3 delta;

	/// <summary>
	/// LateUpdate runs after every Update, so baseObject has already moved this frame.
	/// </summary>
	private void LateUpdate () {
		transform.position = baseObject.position + delta;
	}
}
