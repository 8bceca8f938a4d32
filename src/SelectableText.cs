/*
 * Fades a selectable text and its linked renderers and behaviours between activatedColor and
 * deactivatedColor. The blend value t (0 gives the activated colour, 1 the deactivated one) is
 * stepped by the doEnabling coroutine and applied through setColor every frame. Selecting one
 * enables it and disables every entry in disableTexts, so listing siblings there gives one-of-many
 * selection. The two mutual slots let linked sets follow whichever of two text meshes has content.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Renderer))]
public class SelectableText : MonoBehaviour {
	public Color activatedColor = Color.white;
	public Color deactivatedColor = Color.gray;
	public float time = 1f;
	public SelectableText[] disableTexts;
	public MonoBehaviour[] followState;
	public MonoBehaviour[] followStateRegular;
	public Renderer[] followTexts;
	public bool followTextsExclusive;
	public TMPro.TextMeshPro mutualText1;
	public TMPro.TextMeshPro mutualText2;
	public Renderer[] followTexts1;
	public Renderer[] followTexts2;
	public MonoBehaviour[] followBehaviours1;
	public MonoBehaviour[] followBehaviours2;
	public bool activated = false;
	public TopLevelGUI top;
	public bool copyAlpha = true;
	public TextBoxSyncronizer[] syncronizers;
	public bool enableOnSelect = true;
	[HideInInspector]
	public bool skipNext = false;

	protected TMPro.TextMeshPro textMeshPro;
	protected float t;

	/// <summary>
	/// With mutual -1 this colours the object itself, both exclusive follow sets and followTexts;
	/// with 0 or 1 it colours only followTexts1 or followTexts2.
	/// </summary>
	protected void setColor(Color color, bool activating, int mutual = -1) {
		if (textMeshPro == null)
			textMeshPro = GetComponent<TMPro.TextMeshPro>();

		Color orCol;
		if (textMeshPro != null)
			orCol = textMeshPro.color;
		else
			orCol = GetComponent<Renderer>().material.color;

		// copyAlpha swaps in each target's own alpha, so only RGB changes; the same swap repeats
		// for each follow target below.
		if(copyAlpha)
			color.a = orCol.a;

		if(mutual < 0) {
			if (textMeshPro != null)
				textMeshPro.color = color;
			else
				GetComponent<Renderer>().material.color = color;
		}

		bool noMutualText = true;
		// noMutualText stays true unless mutualText1 or mutualText2 holds text.
		if (followTextsExclusive) {
			foreach (var mutualText in new TMPro.TextMeshPro[]{mutualText1, mutualText2})
				if (!string.IsNullOrEmpty(mutualText.text)) {
					noMutualText = false;
					break;
				}
		}

		if (followTextsExclusive) {
			for (int i = 0; i < 2; ++i) {
				if (mutual >= 0 && mutual != i)
					continue;
				var mutualText = new TMPro.TextMeshPro[]{mutualText1, mutualText2}[i];
				var followTexts = new Renderer[][]{followTexts1, followTexts2}[i];

				// In a full update, when one mutual text has content, the follow set of an empty
				// one keeps its colour.
				if (!noMutualText && string.IsNullOrEmpty(mutualText.text) && mutual < 0) {
					continue;
				}

				foreach (var followText in followTexts) {
					var followTextMesh = followText.GetComponent<TMPro.TextMeshPro>();

					if (followTextMesh == null) {
						if(copyAlpha) {
							var col = followText.material.color;
							color.a = col.a;
						}
						followText.material.color = color;
					} else {
						if(copyAlpha) {
							var col = followTextMesh.color;
							color.a = col.a;
						}
						followTextMesh.color = color;
					}
				}
			}
		}

		if (mutual < 0)
			foreach (var followText in followTexts) {
				var followTextMesh = followText.GetComponent<TMPro.TextMeshPro>();

				if (followTextMesh == null) {
					if(copyAlpha) {
						var col = followText.material.color;
						color.a = col.a;
					}
					followText.material.color = color;
				} else {
					if(copyAlpha)
						color.a = followTextMesh.color.a;
					followTextMesh.color = color;
				}
			}
	}

	public void setup() {
		// Matches the Lerp parameter used in doEnabling, so a later fade resumes from this end.
		t = activated ? 0 : 1;
		textMeshPro = GetComponent<TMPro.TextMeshPro>();
		setColor(!activated ? deactivatedColor : activatedColor, activated);
	}

	public void setAllColors() {
		setup();
	}
	
	protected void Start() {
		setup();
	}

	public void ActionSelected() {
		// skipNext swallows exactly one selection, then resets.
		if(skipNext) {
			skipNext = false;
			return;
		}

		if(enableOnSelect)
			enable();
		foreach(var dis in disableTexts)
			dis.disable();

		foreach(var syncronizer in syncronizers)
			syncronizer.syncronize();
	}

	public void selectFast(bool e) {
		if(enableOnSelect)
			enable(e, true);
		foreach(var dis in disableTexts)
			dis.enable(!e, true);
	}

	public void disable(bool fast = false) {
		enable(false, fast);
	}

	public void enable(bool e = true, bool fast = false, int mutual = -1, bool mutualEmpty = false) {
		// Stopping the running fade lets the newest call win; t keeps its partial value, so the
		// new fade continues from the current colour.
		StopAllCoroutines();
		StartCoroutine(doEnabling(e, fast, mutual, mutualEmpty));
	}

	protected IEnumerator doEnabling(bool e, bool fast, int mutual, bool mutualEmpty) {
		if (mutual < 0) {
			activated = e;
		}

		if (top != null && mutual < 0)
			top.activeText = null;

		if (mutual < 0)
			foreach (var behaviour in followState) {
				behaviour.enabled = !e;
			}

		bool noMutualText = true;
		if (followTextsExclusive) {
			foreach (var mutualText in new TMPro.TextMeshPro[]{mutualText1, mutualText2})
				if (mutualText != null && !string.IsNullOrEmpty(mutualText.text)) {
					noMutualText = false;
					break;
				}
		}

		if (mutual < 0)
			foreach (var behaviour in followStateRegular) {
				var textMesh = behaviour.GetComponent<TMPro.TextMeshPro>();
				// When some mutual text has content, behaviours on empty text meshes keep their
				// enabled state.
				if (noMutualText || textMesh == null || !string.IsNullOrEmpty(textMesh.text)) {
					behaviour.enabled = e;
				}
			}

		bool oldE = e;
		// For a single mutual side, mutualEmpty replaces the flag for both its behaviours and the
		// fade; oldE keeps the original.
		if (mutual >= 0)
			e = mutualEmpty;

		for (int i = 0; i < 2; ++i) {
			var followBehaviours = new MonoBehaviour[][]{followBehaviours1, followBehaviours2}[i];

			if (mutual >= 0 && mutual != i)
				continue;
			
			var mutualText = new TMPro.TextMeshPro[]{mutualText1, mutualText2}[i];
			if (!noMutualText && string.IsNullOrEmpty(mutualText.text) && mutual < 0) {
				continue;
			}

			foreach (var behaviour in followBehaviours) {
				behaviour.enabled = e;
			}

		}

		float newT = t;
		// A single-side fade starts from the far end rather than from t, so it always runs fully.
		if(mutual >= 0)
			newT = (!e ? 0 : 1);

		while (!e ? newT < 1 : newT > 0) {
			float initTime = Time.time;

			if(!fast)
				yield return null;

			// Fast skips the frame wait, so newT jumps to its end and the loop runs once.
			// Otherwise, with time 1 and 0.1 s frames, newT moves 0.1 per frame, about ten frames
			// per fade.
			float delta = (Time.time - initTime) / time;
			if(fast) {
				if (e) {
					newT = 0;
				} else {
					newT = 1;
				}
			}
			else if (e)
				newT -= delta;
			else
				newT += delta;

			newT = Mathf.Clamp(newT, 0, 1);

			if(mutual < 0)
				t = newT;

			setColor(Color.Lerp(activatedColor, deactivatedColor, newT), oldE, mutual);
		}
	}
}
