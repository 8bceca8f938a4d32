/*
 * Calls the caller's goBack when Escape is held or ActionSelected arrives. It fires once per
 * enable, since holding Escape repeats every frame.
 */
using UnityEngine;

public class GoBackShowText : MonoBehaviour {

	public ShowTextAction caller;
	
	protected bool canGoBack;
	
	protected void OnEnable() {
		canGoBack = true;
	}

	protected void ActionSelected() {
		if (!canGoBack) {
			return;
		}
		
		canGoBack = false;
		
		caller.goBack ();
	}

	protected void Update() {
		if(Input.GetKey (KeyCode.Escape)) {
			ActionSelected ();
		}
	}
}
