/*
 * Touchable duck. A touch completes the linked Paperelle's objective (when withObjective is set)
 * and plays one of this object's AudioSources, chosen at random.
 */
using UnityEngine;

public class Paperella : MonoBehaviour, TouchGesture.ITouchGesture {

	[HideInInspector]
	public Paperelle paperelle;

	protected AudioSource[] audioSources;

	public bool withObjective = true;
	protected System.Random random = new System.Random();

	protected void instantiated() {
		InputObject inputObject = GetComponent<InputObject>();
		if (inputObject) {
			inputObject.enabled = true;
		}
		audioSources = GetComponents<AudioSource>();
	}

	public void deleted() {
		GetComponent<InputObject>().enabled = false;
		// After input is switched off, ancestors are asked to rescan the input stack. No error
		// occurs if none of them handles the message.
		SendMessageUpwards("rescanInputStackFast", SendMessageOptions.DontRequireReceiver);
	}

	void TouchGesture.ITouchGesture.act() {
		// Only the first AudioSource is checked. A touch while it is playing is ignored entirely,
		// including the objective.
		if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying) {
			return;
		}

		if (withObjective) {
			paperelle.objectiveSetup();
		}

		// All sources are stopped before one is picked, so at most one duck sound plays at a time.
		foreach (AudioSource audio in audioSources) {
			audio.Stop();
		}

		if (GetComponent<AudioSource>() != null) {
			audioSources[random.Next(audioSources.Length)].Play();
		}
	}
}
