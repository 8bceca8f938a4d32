/*
 * Chooses a scene, waits time seconds, then loads the chosen scene through the scene manager if
 * one is set. The continue scene replaces sceneName when continueSceneName is set and the game
 * data reports an account. The social scene replaces either one if the connection prompt was never
 * shown and the social service, once initialized, is not connected.
 */
using UnityEngine;
using System.Collections;

public class SwapSceneAfterTime : SwapSceneAction {

	public string				sceneName;
	public string				continueSceneName;
	public float				time				= 4f;

	public string				game				= "game";
	public string				social				= "social";
	public string				socialSceneName		= string.Empty;

	protected override IEnumerator fadeIn () {
		string scene = sceneName;
		if (continueSceneName != string.Empty) {
			GameData gameData = (GameData)SwapScene.GetScene (transform).data[game].data;
			if (gameData.withAccount) {
				scene = continueSceneName;
			}
		}
		float firstTime = Time.time;
		// The condition is checked only after the first yield, so at least one frame passes even
		// when time is zero.
		do { yield return 1; } while (Time.time - firstTime < time);
		if (!string.IsNullOrEmpty (socialSceneName)) {
			Social.SocialData socialData = (Social.SocialData)SwapScene.GetScene (transform).data[social].data;
			if (!socialData.showedConnection) {
				while (!Social.instance.isInited ()) {
					yield return null;
				}
				// showedConnection is set and saved before the connection check, so this redirect
				// can happen only once.
				socialData.showedConnection = true;
				socialData.change ();
				if (!Social.instance.isConnected ()) {
					scene = socialSceneName;
				}
			}
		}
		if (swapScene.manager != null) {
			swapScene.manager.loadScene (scene);
		}
	}

}
