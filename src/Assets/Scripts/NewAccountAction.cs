/*
 * On ActionSelected, loads scene (Nursery by default), but only if the assigned SwapScene has a
 * manager.
 */
using UnityEngine;

public class NewAccountAction : MonoBehaviour {

	public SwapScene swapScene;
	public string scene = "Nursery";

	public void Start() {

	}

	public void ActionSelected() {
		if (swapScene.manager != null) {
			swapScene.manager.loadScene(scene);
		}
	}
}
