/*
 * Highlights its SelectableText when its language matches the scene's current one. On selection it
 * switches language, refreshes each SyncronizeOverText whose updated flag is set (regenerating
 * resizeText rects where present), then asks parents to rebuild notifications.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class SelectLanguage : MonoBehaviour {
	protected LanguageSelector i18n;
	protected SelectableText selectableText;
	public string language;
	protected SwapScene scene;

	protected void Start() {
		scene = SwapScene.GetScene(transform);
		i18n = scene.internationalization as LanguageSelector;
		selectableText = GetComponent<SelectableText>();
		selectableText.activated = i18n.currentLanguage().lang == language;
		selectableText.setup();
	}

	protected void ActionSelected() {
		i18n.setupLanguage(language);
		// Passing true includes inactive children, so hidden texts also pick up the new language.
		foreach(var sync in scene.GetComponentsInChildren<SyncronizeOverText>(true)) {
			if (sync.updated) {
				sync.update();
				var textResizer = sync.GetComponent<resizeText>();
				if(textResizer != null)
					textResizer.generateRect(false);
			}
		}
		SendMessageUpwards("setupNotifications", SendMessageOptions.DontRequireReceiver);
	}
}
