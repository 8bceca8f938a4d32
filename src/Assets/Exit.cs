using UnityEngine;

public class Exit : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Checked every frame while the key is held. Application.Quit does nothing in the Editor.
        if (Input.GetKey(KeyCode.Escape)) Application.Quit();
	}
}
