/*
 * On ActionSelected, loads sceneName through the enclosing SwapScene's manager. The call is
 * ignored while this component is disabled.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

	public string sceneName;

	protected void Start() {
		
	}

	public void ActionSelected() {
		if (!enabled) {
			return;
		}
		SwapScene swapScene = SwapScene.GetScene(transform);
		swapScene.manager.loadScene(sceneName);
	}
}
