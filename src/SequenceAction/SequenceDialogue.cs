/*
 * Plays a numbered run of localized messages in a dialogue box and waits for input after each one.
 * Keys come from formatting baseString with 0, 1, 2 and so on, stopping at the first key with no
 * match. The next key's absence marks the last message. When useDefault is set, references are
 * copied once from a SequenceDialogueDefault on this object or a parent. Each page sets up the
 * arrow, shows its text through the syncronizer, enables the listed objects and waits until
 * receivedInput becomes true. After the last page, back closes the dialogue.
 */
using UnityEngine;
using System.Collections;

public class SequenceDialogue : SequenceAction {

	public bool					useDefault			= true;
	public string				empty				= "empty";
	public bool					emptyDrLive			= true;
	public string				baseString;
	public DrLiveChange			drLive;
	public int					pose;
	public WaitForNextMessage	wait;
	public HideDrLive			textBox;
	public HelpAction			helpAction;
	public float				waitTime;
	[HideInInspector]
	public bool					receivedInput;
	public SyncronizeText		syncronizer;

	public GameObject[]			objectsToEnable;
	public MonoBehaviour[]		behavioursToEnable;
	public MonoBehaviour[]		behavioursToDisable;
	public bool					disableAtEnd;

	public SkipFontAnimation	firstWait;
	public WaitForInput			secondWait;
    public bool                 lastMessageWait = true;
    public bool                 waitCompletingShowDrLive = true;
    public bool                 disableDrLiveAtEnd;

    public bool                 setupColor = true;

    public FontFormatterBase	fontFormatter;
    public bool                 backArrow;

	public FontFormatterTextPro	textForTest;

	protected bool				inAct;
	protected Renderer			meshRenderer;

	protected bool				initialized;

	/// <summary>
	/// With false, only behavioursToDisable are turned off; objectsToEnable stay active. With true,
	/// the objects are activated and behavioursToEnable are enabled.
	/// </summary>
	protected void enableDisable (bool enable) {
		if (!enable) {
			foreach (MonoBehaviour behaviour in behavioursToDisable) {
				behaviour.enabled = false;
			}
		} else {
			foreach (GameObject go in objectsToEnable) {
				go.SetActive (true);
			}
			foreach (MonoBehaviour behaviour in behavioursToEnable) {
				behaviour.enabled = enable;
			}
		}
	}

	protected IEnumerator showDrLive (SwapScene scene) {
		// Defaults are copied only on first use, and they overwrite the local references whenever
		// a default component is found.
		if (!initialized) {
			SequenceDialogueDefault def = null;
			if (useDefault) {
				def = GetComponentInParent<SequenceDialogueDefault> ();
			}
			if (def != null) {
				drLive = def.drLive;
				wait = def.wait;
				textBox = def.textBox;
				syncronizer = def.syncronizer;
				objectsToEnable = def.objectsToEnable;
				behavioursToEnable = def.behavioursToEnable;
				behavioursToDisable = def.behavioursToDisable;
				firstWait = def.firstWait;
				secondWait = def.secondWait;
				fontFormatter = def.fontFormatter;
				textForTest = def.textForTest;
			}
			initialized = true;
		}
		inAct = true;
		InternationalizationBase internationalization = scene.internationalization;
		// With emptyDrLive, the text under the empty key is shown first, before waiting for the
		// box.
		if (emptyDrLive) {
			syncronizer.database = internationalization;
			syncronizer.baseString = empty;
			syncronizer.update ();
		}
		// this is useful when we have different objects active...
		if (waitCompletingShowDrLive) {
			// Waits until the text box reports completed before the first page.
			while (!textBox.completed) {
				yield return false;
			}
		}
		if (wait != null) {
			wait.sequence = this;
		}
		receivedInput = false;
		drLive.position = pose;
		// The MeshRenderer is looked up once and then cached for later runs.
		if (fontFormatter != null && meshRenderer == null) {
			meshRenderer = fontFormatter.GetComponent<MeshRenderer> ();
		}
		Material fontColor = null;
		if (fontFormatter != null) {
			if (meshRenderer != null) {
				fontColor = meshRenderer.materials[0];
			} else {
				fontColor = null;
			}
		}
		string allString = string.Empty;
		// Paging joins messages and splits them to fit through textForTest. It needs the
		// syncronizer's updateWithString and a textForTest formatter.
		bool autoPages = syncronizer.updateWithString && textForTest != null;
		for (int number = 0; ; number++) {
			// For example, baseString "intro_{0}" gives intro_0, intro_1, and so on.
			string defaultName = string.Format (baseString, number);
			InternationalizationBase.Parameters pars = internationalization.genericParameters (defaultName, null);
			if (!pars.match) {
				// reset color for free the memory
				if (fontColor != null) {
					if (setupColor) {
						fontColor.color = meshRenderer.materials[0].color;
					}
					meshRenderer.materials[0] = fontColor;
				}
				break;
			}
			string next = string.Format (baseString, number+1);
            bool last = false;
			// last is true when key number+1 has no match. For example, if only intro_0 and
			// intro_1 exist, intro_1 is last.
			if (!internationalization.match (next, null)) {
				last = true;
			}
			if (autoPages) {
				if (allString != string.Empty) {
					allString += " ";
				}
				allString += pars.value;
				// Messages keep joining with spaces until one is flagged newPage or the last one
				// is reached; only then is the joined text paged out.
				if (!last && !pars.newPage) continue;
				do {
					FontFormatterTextPro.SplitData splitData = textForTest.splitInPage (allString);
					// A chunk counts as last only if it is the final chunk of the last message.
					// Chunks with text left over get the continue arrow.
					yield return StartCoroutine (actMessage (splitData.last == string.Empty ? last : false, splitData.first, internationalization, splitData.last != string.Empty));
					allString = splitData.last;
				} while(allString != string.Empty);
			} else {
				yield return StartCoroutine (actMessage (last, defaultName, internationalization));
			}
			// Clears the joined text so the next group starts empty.
			allString = string.Empty;
		}
		yield return null;
	}

	protected IEnumerator actMessage (bool last, string str, InternationalizationBase internationalization, bool continueArrow = false) {
        if (fontFormatter != null) {
            // Every page shows an arrow except a last page that has neither lastMessageWait nor
            // backArrow.
            fontFormatter.addArrow = !last || lastMessageWait || backArrow;
			if (continueArrow) {
				fontFormatter.arrowNumber = textForTest.continueArrow; 
			} else {
				// arrowNumber 1 is used only on the last page when backArrow is set; otherwise it
				// is 0.
				fontFormatter.arrowNumber = backArrow && last ? 1 : 0;
			}
			fontFormatter.changeArrowMaterial ();
		}
		// wait if must
		if (waitTime != 0) {
			yield return new WaitForSeconds (waitTime);
		}
		syncronizer.database = internationalization;
		syncronizer.baseString = str;
		syncronizer.update ();
		textBox.enable();
		enableDisable (true);
		if (firstWait != null) {
			firstWait.enabled = true;
            // On a last page without lastMessageWait, firstWait gets this dialogue and the
            // coroutine waits until no finger is touching.
            if (last && !lastMessageWait) {
                firstWait.sequence = this;
                while (Input.touchCount > 0) {
                    yield return null;
                }
            }
			// secondWait follows firstWait except on a last page without lastMessageWait.
			firstWait.successiveWait = (!last || lastMessageWait) ? secondWait : null;
		}
		// Reset right before waiting, so input received during waitTime or on an earlier page does
		// not count.
		receivedInput = false;
		while (!receivedInput) {
			yield return null;
		}
		enableDisable (false);
        if (last) {
            back();
        }
	}
	#region implemented abstract members of SequenceAction

	public override IEnumerator act (SwapScene scene) {
		return showDrLive (scene);
	}

	#endregion

	public void back () {
		// inAct makes back run only once per dialogue. A second call is ignored, for example the
		// back message Sequence sends to a cancelled action after the last page has already closed
		// it.
		if (!inAct) return;

		inAct = false;
		enableDisable (false);
		if (disableDrLiveAtEnd) {
			textBox.disable (false);
		}
	}
}
