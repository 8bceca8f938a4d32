/*
 * Opens goldUrl when it is set, otherwise url, in the system browser.
 */
using UnityEngine;

public class GoToLinkText : MonoBehaviour {

	public string url;
	public string goldUrl;
	
	protected bool canGoBack;

	protected void ActionSelected() {
		string theUrl = url;

		if (!string.IsNullOrEmpty(goldUrl)) {
			theUrl = goldUrl;
		}

		Application.OpenURL (theUrl);
	}
}
