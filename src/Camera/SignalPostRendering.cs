/*
 * After its camera renders, sends the configured message, with itself as argument, to the target
 * if set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SignalPostRendering : MonoBehaviour {

	[HideInInspector]
	public Component target;
	public string call = "cameraPostRender";

	protected void OnPostRender(){
		if (target != null) {
			target.SendMessage(call, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
