using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;

#if UNITY_BLACKBERRY || UNITY_WEBOS
#elif UNITY_IOS
using Prime31;
#elif UNITY_ANDROID
using Prime31;
#else
#endif

[RequireComponent (typeof (PlayAnimation))]
public class ShopLoader : MonoBehaviour {
	public ButtonPositioningReference[] buttons;
	public SwapScene scene;
	public BuyAction buyAction;
	public TextBoxShower textBox;
	public InputObject[] inputObjects;
	public Objective objective;

	[NonSerialized] public string gameDataString="game";

	protected PlayAnimation playAnimation;
	protected GameData game;
	protected InputStack inputStack;

	protected void Awake() {
		playAnimation=GetComponent<PlayAnimation>();

		inputStack=SwapScene.GetScene(null).inputStack;
	}

	protected void startPlayAnimation(bool reversing) {
		if(!enabled || !reversing)
			return;
		StopAllCoroutines();
		StartCoroutine("exit");
	}

	protected IEnumerator connect(bool load=true) {
		playAnimation.locked=true;
		bool result=true;
		bool retrieve=load;
		if(retrieve) {
			yield return StartCoroutine(setupButtons(false));
			scene.waiter.startWait(false);
			inputStack.disableInputs((List<InputObject>) null, true);
			result=false;
			yield return StartCoroutine(scene.shop.updateInformations((bool s) => {result=s;}));

			inputStack.enableInputs();
			scene.waiter.stopWait(false);
			if(!result) {
				textBox.show();
			}
		}

		yield return StartCoroutine(setupButtons(result, retrieve));
		playAnimation.locked=false;
	}

	protected void endPlayAnimation(bool reversing) {
		if(game==null)
			game=SwapScene.GetScene(transform).data[gameDataString].data as GameData;

		if(!enabled || reversing)
			return;
		Sequence sequence=SwapScene.GetScene(null).GetComponentInChildren<Sequence>();
		StopAllCoroutines();
		StartCoroutine(connect(!sequence.tutorial));
	}

	protected IEnumerator exit() {
		playAnimation.locked=true;
		yield return StartCoroutine(setupButtons(false));
		playAnimation.locked=false;
	}

	protected IEnumerator setupButtons(bool show, bool activeInputs=true) {
		if(show) {
			if(activeInputs) {
				foreach(InputObject inputObject in inputObjects) {
					inputObject.enabled=true;
				}
			}
		}
		foreach(ButtonPositioningReference button in buttons) {
			button.setup();
			button.button.endActivation=false;
			if(show) {
				button.button.setActive();
			}
			else {
				button.button.setInactive();
			}
		}

		foreach(ButtonPositioningReference button in buttons) {
			while(!button.button.endActivation) {
				yield return null;
			}
		}

		if(!show) {
			if(activeInputs) {
				foreach(InputObject inputObject in inputObjects) {
					inputObject.enabled=false;
				}
			}
		}
	}
}
