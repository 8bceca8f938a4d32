/*
 * Loops a hug animation on the Character while the component is enabled. stopCrying replaces that
 * loop with a stop-crying animation and clears the crying flag on CharacterBase.
 */
using System.Collections;
using UnityEngine;

public class HugAction : MonoBehaviour {
	public string animationName;
	public string stopCryingAnimationName;

	public CharacterBase characterBase;

	protected void OnEnable() {
		StartCoroutine(doAnimation());
	}

	/// <summary>
	/// Replays the clip from scratch every clip length, forever, until stopCrying or disabling
	/// stops the coroutine.
	/// </summary>
	protected IEnumerator doAnimation() {
		Character character = GetComponent<Character>();
		float length = character.animationLength(animationName);

		while (true) {
			character.resetAnimations();
			character.appendAnimation(animationName);
			yield return new WaitForSeconds(length);
		}
	}

	public void stopCrying() {
		StopAllCoroutines();
		StartCoroutine(doStopCrying());
	}

	/// <summary>
	/// The crying flag is cleared right away. If Character is already enabled, no animation plays.
	/// Otherwise each pass plays the clip once, then enables characterBase and checks again.
	/// </summary>
	public IEnumerator doStopCrying() {
		Character character = GetComponent<Character>();
		float length = character.animationLength(stopCryingAnimationName);

		if (characterBase == null) {
			characterBase = GetComponent<CharacterBase>();
		}

		CharacterBase.State state = characterBase.state;
		if (state.crying) {
			state.crying = false;
			characterBase.state = state;
		}
		while (true) {
			if (character.enabled) {
				break;
			}
			character.resetAnimations();
			character.appendAnimation(stopCryingAnimationName);
			yield return new WaitForSeconds(length);
			characterBase.enabled = true;
		}
	}
}
