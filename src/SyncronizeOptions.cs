/*
 * Mirrors a stored setting on the sibling SelectableText: it reads the GameData entry named by
 * gameDataString and highlights the text from the set flags (music, sync, notification state,
 * social connection, or their negations).
 */
using UnityEngine;

public class SyncronizeOptions : MonoBehaviour {
	public SwapScene scene;
	public string gameDataString = "game";
	public bool music;
	public bool noMusic;
	public bool sync;
	public bool noSync;
	public bool notifications;
	public bool noNotifications;
	public bool connectOnFacebook;
	public bool disconnectFromFacebook;

	protected GameData game;
	protected SelectableText selectableText;

	protected void Start () {
		game = scene.data[gameDataString].data as GameData;
		selectableText = GetComponent<SelectableText>();
		setup(true);
	}
	
	protected void setup(bool fast = false) {
		// Each set flag calls enable again, and enable restarts the fade, so with several flags
		// the last one decides.
		if (music)
			selectableText.enable(game.withMusic, fast);
		if (noMusic)
			selectableText.enable(!game.withMusic, fast);
		if (sync)
			selectableText.enable(game.autoSync, fast);
		if (noSync)
			selectableText.enable(!game.autoSync, fast);
		if(notifications)
			selectableText.enable(UTNotifications.Manager.Instance.NotificationsEnabled(), fast);
		if(noNotifications)
			selectableText.enable(!UTNotifications.Manager.Instance.NotificationsEnabled(), fast);
		if (Social.instance == null)
			return;
		// These omit fast, so they fade over SelectableText.time even from Start.
		if (connectOnFacebook)
			selectableText.enable(Social.instance.isConnected());
		if (disconnectFromFacebook)
			selectableText.enable(!Social.instance.isConnected());
	}
}
