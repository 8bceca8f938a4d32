/*
 * Asks the manager of the referenced swap scene to load sceneName, and does nothing when no
 * manager is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceChangeScene : SequenceAction {

	public SwapSceneAction		swapSceneAction;
	public string				sceneName;

	public override IEnumerator act (SwapScene scene) {
		if (swapSceneAction.swapScene.manager != null) {
			swapSceneAction.swapScene.manager.loadScene (sceneName);
		}
		yield break;
	}

}
