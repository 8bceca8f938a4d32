/*
 * One frame after Start, moves this object to targetReference's position reflected through
 * pointForMirroring along z.
 */
using UnityEngine;
using System.Collections;

public class MirrorHugRef : MonoBehaviour {
	public Transform targetReference;
	public Transform pointForMirroring;

	protected void update() {
		Vector3 pointToMirror = targetReference.position;
		// Example: target at (1,2,5) and mirror point at (0,0,3) give offset (1,2,2), flipped to
		// (1,2,-2), which places this object at (1,2,1).
		Vector3 origDirection = pointToMirror - pointForMirroring.position;
		origDirection.z = -origDirection.z;
		Vector3 newDirection = origDirection + pointForMirroring.position;
		
		transform.position = newDirection;
	}
	
	protected IEnumerator Start() {
		yield return null;
		update();
	}
}
