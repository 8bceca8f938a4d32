/*
 * On fade-in, asks the scene manager to preload a list of scenes. It uses continueScenes instead
 * of scenes when the saved GameData has withAccount set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class ScenePreloader : SwapSceneAction {

    public string[] scenes;
	public string[] continueScenes;

	public string game = "game";

    protected override IEnumerator fadeIn()
    {
        string[] ss = scenes;
		if (continueScenes.Length > 0) {
			// The game data is read only when continueScenes has entries. The game field names the
			// data entry to read.
			GameData g = SwapScene.GetScene(transform).data [game].data as GameData;
			if (g.withAccount) {
				ss = continueScenes;
			}
		}
        // Without a manager, as when the scene runs on its own, nothing is preloaded.
        if (swapScene.manager != null)
        {
            foreach (string s in ss)
            {
                swapScene.manager.preLoadScene(s);
            }
        }
        yield return null;
    }
}
