using UnityEngine;

public class DisableOnPlatform : MonoBehaviour {
    public enum Platform  { Android, IOS };
    public Platform platform;

	void Start () {
        bool disableMe = false;
        disableMe = (platform == Platform.Android);
        if (disableMe) {
            gameObject.SetActive(false);
        }
	}
}
