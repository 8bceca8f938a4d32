/*
 * Waits 100 frames after Start, then loads the scene named by loader.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadLoader : MonoBehaviour {

	public string loader = "Loader";

	protected IEnumerator Start() {
		for (int i = 0; i < 100; i++) {
			yield return null;
		}
		SceneManager.LoadScene(loader);
	}
}
