/*
 * The first time the object is enabled, it turns itself off again one frame later, unless
 * startAsSecondTime skips that. The next enabling starts a coroutine that collects the child
 * sprite managers, waits firstWait seconds and enables them. This happens only once. setup, also
 * reached through touch gestures, does nothing while this component is inactive or while the
 * attached sequence is a tutorial.
 */
using UnityEngine;
using System.Collections;

public class TouchSpriteManager : MonoBehaviour, TouchGesture.ITouchGesture {

	public Sequence sequence;
	public float firstWait = 0f;
	public bool startAsSecondTime = false;

	protected ManageSpriteInScene[] sprites;
	protected bool firstTime = true;
	protected bool completed = false;

	protected void OnEnable() {
		if (firstTime && !startAsSecondTime) {
			StartCoroutine(disable());
			firstTime = false;
		} else if (!completed) {
			StartCoroutine(start());
			completed = true;
		}
	}

	protected IEnumerator disable() {
		yield return null;
		this.gameObject.SetActive(false);
	}

	protected IEnumerator start() {
		sprites = GetComponentsInChildren<ManageSpriteInScene>(true);

		yield return new WaitForSeconds(firstWait);
		setup(true);
	}

	public void setup(bool on){
		if (!isActiveAndEnabled) {
			return;
		}

		if (this.sequence != null && this.sequence.tutorial) {
			return;
		}

		foreach (ManageSpriteInScene sm in sprites) {
			sm.enabled = on;
		}
	}

	void TouchGesture.ITouchGesture.act() {
		setup(true);
	}
}
