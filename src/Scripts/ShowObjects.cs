/*
 * Deactivates each direct child except the given object, then activates that object.
 */
using UnityEngine;

public class ShowObjects : MonoBehaviour {

public void showOnly(GameObject obj) {
	int instance = obj.GetInstanceID();
	foreach(Transform t in transform) {
		if(instance != t.gameObject.GetInstanceID())
			t.gameObject.SetActive(false);
	}
	obj.SetActive(true);
}
}
