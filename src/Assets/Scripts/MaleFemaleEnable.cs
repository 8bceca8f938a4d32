/*
 * On Awake, reads the baby data from the current scene and activates maleObject or femaleObject to
 * match its male flag.
 */
using UnityEngine;

public class MaleFemaleEnable : MonoBehaviour {
	public GameObject maleObject;
	public GameObject femaleObject;
	public string babyDataString = "baby";

	private void Awake() {
		SwapScene swapScene = MySceneManager.getCurrent();
		BabyData data = swapScene.data[babyDataString].data as BabyData;
		(data.male ? maleObject : femaleObject).SetActive(true);
	}
}
