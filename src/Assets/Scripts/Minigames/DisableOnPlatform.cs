/*
 * Deactivates its GameObject at Start when the player runs on the selected platform; elsewhere,
 * including the editor, it stays active.
 */
using UnityEngine;

public class DisableOnPlatform : MonoBehaviour {
    public enum Platform  { Android, IOS };
    public Platform platform;

	void Start () {
        bool disableMe = (platform == Platform.Android && Application.platform == RuntimePlatform.Android) || (platform == Platform.IOS && Application.platform == RuntimePlatform.IPhonePlayer);
        if (disableMe) {
            gameObject.SetActive(false);
        }
	}
}
