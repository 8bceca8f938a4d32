/*
 * On selection, remote mode makes the scene manager reload and force an update; local mode
 * discards the pending update, goes back from the box and stops the synchroniser.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class SyncBoxAction : MonoBehaviour {

	public TextBoxShowerSyncronizer syncronizer;
	public TextBoxShowerSync box;
	public bool remote;

	protected void ActionSelected(){
		MySceneManager manager = SwapScene.GetScene(transform).manager;

		if (remote) {
			if (manager) {
				manager.reloadAndForceUpdate();
			}
		} else {
			if (manager) {
				manager.dataSync.discardUpdate();
			}

			BackStack.getBackStack().goBack(box);
			syncronizer.running = false;
		}
	}
}
