/*
 * On any drag action, shows only objectToShow among the objects' children.
 */
using UnityEngine;

public class ShowOnly : MonoBehaviour {
public ShowObjects objects;
public GameObject objectToShow;

public void DragAction(Icon.Action action) {
	objects.showOnly(objectToShow);
}
}
