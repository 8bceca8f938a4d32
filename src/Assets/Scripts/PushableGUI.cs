/*
 * GUI button that keeps a padded screen rect in its DropAreaRect. During a drag it grows while the
 * pointer is inside and shrinks when it leaves, and releasing inside sends ActionSelected to this
 * object. When selfSufficient, enabling and disabling fade the texture in and out. inDynamic
 * guards the nested OnEnable/OnDisable calls this triggers, and the linked scripts are switched
 * along with the fade.
 */
using UnityEngine;
using System.Collections;
using static TouchGesture;

[RequireComponent(typeof(DropAreaRect), typeof(DragGesture), typeof(GUITexture))]
public class PushableGUI : MonoBehaviour, DragGesture.IDragGesture {

	public Camera referenceCamera;
	public float scalePadWithHeight;

	public float resizeFactor = 0.2f;
	public float resizeTime = 0.2f;

	public float leftPad = 5f;
	public float topPad = 5f;
	public float rightPad = 5f;
	public float bottomPad = 5f;

	public float showTime = 1f;

	public bool selfSufficient;

	/// <summary>
	/// Replaces showTime as the fade length for the next nextShowCount fades. For example, a count
	/// of 2 with time 0 makes the next two fades instant.
	/// </summary>
	[HideInInspector]
	public float nextShowTime = -1f;

	[HideInInspector]
	public float nextShowCount;

	[HideInInspector]
	public bool dontShow;

	public MonoBehaviour[] enableWithObject;
	public MonoBehaviour[] enableWithObjectFast;

	protected float size = 1f;

	protected Vector3 originalScale;

	protected Rect rect;
	protected bool isGrowing;
	protected DropAreaRect rectObj;

	/// <summary>
	/// Set once generateRect has produced a rect.
	/// </summary>
	protected bool _updated;

	protected GUITexture guiTexture;

	protected bool inDynamic;
	protected bool lastState;
	protected bool restoreImmediately;

	/// <summary>
	/// The public value is twice the texture's color alpha. For example, setting 1 stores 0.5, and
	/// reading it back gives 1.
	/// </summary>
	public float alpha {
		get {
			if (guiTexture == null) {
				guiTexture = GetComponent<GUITexture>();
			}
			return guiTexture.color.a * 2;
		}

		set {
			if (guiTexture == null) {
				guiTexture = GetComponent<GUITexture>();
			}

			Color color = guiTexture.color;
			color.a = value / 2;
			guiTexture.color = color;
		}
	}

	public bool updated {
		get {
			return _updated;
		}

		protected set {
			_updated = value;
		}
	}

	protected void Awake() {
		originalScale = transform.localScale;
		guiTexture = GetComponent<GUITexture>();
	}

	/// <summary>
	/// Re-captures the current local scale as the base that the press animation multiplies.
	/// </summary>
	public void setupPushable() {
		originalScale = transform.localScale;
	}

	public void generateRectMessage() {
		generateRect(/*this is a message*/ false);
	}

	public void generateRect(bool fast = false) {
		updated = true;

		bool enabled = guiTexture.enabled;
		// The texture is switched on only for the measurement, and its previous state is restored.
		guiTexture.enabled = true;
		rect = guiTexture.GetScreenRect(referenceCamera);
		guiTexture.enabled = enabled;

		float scalePad = 1f;
		// Example: with scalePadWithHeight 768 on a 1536-pixel-high screen, scalePad is 2, so
		// leftPad 5 widens the rect by 10 pixels. A value of 0 keeps the pads in raw pixels.
		if (scalePadWithHeight != 0) {
			scalePad = Screen.height / scalePadWithHeight;
		}

		rect.xMin -= leftPad * scalePad;
		rect.yMin -= topPad * scalePad;
		rect.xMax += rightPad * scalePad;
		rect.yMax += bottomPad * scalePad;
		if (rectObj == null) {
			rectObj = GetComponent<DropAreaRect>();
		}
		rectObj.rect = rect;

		// A non-fast call measures again one frame later. That second call passes fast, so it
		// doesn't repeat.
		if (!fast) {
			StartCoroutine(nextGeneration());
		}
	}

	protected IEnumerator nextGeneration() {
		yield return false;
		generateRect(/*fast*/ true);
	}

	/// <summary>
	/// Opening remembers the enabled state and disables the button; closing restores the remembered
	/// state, which is false if opening never ran.
	/// </summary>
	public void viewerChanged(bool opening) {
		if (opening) {
			lastState = enabled;
			enabled = false;
		} else {
			enabled = lastState;
		}
	}

	/// <summary>
	/// Returns early during the re-enable done inside OnDisable. restoreImmediately skips the
	/// fade-in after the object was deactivated rather than faded out.
	/// </summary>
	protected void OnEnable() {
		if (inDynamic) {
			return;
		}
		if (dontShow) {
			enabled = false;
			return;
		}

		generateRect(/*fast*/ false);
		if (selfSufficient && !restoreImmediately) {
			StartCoroutine(showHide(/*show*/ true));
		}
		restoreImmediately = false;
	}

	/// <summary>
	/// Turns disabling into a fade-out. The component is re-enabled under inDynamic, so OnEnable
	/// and the nested OnDisable return early. For selfSufficient buttons, showHide disables it at
	/// the end. Coroutines can't start on an inactive object, so that case just flags
	/// restoreImmediately.
	/// </summary>
	protected void OnDisable() {
		if (inDynamic) {
			return;
		}

		inDynamic = true;
		enabled = true;
		if (!gameObject.activeSelf) {
			restoreImmediately = true;
			inDynamic = false;
		} else if (selfSufficient) {
			StartCoroutine(showHide(/*show*/ false));
		} else {
			enabled = false;
			inDynamic = false;
		}
	}

	protected IEnumerator showHide(bool show) {
		if (!show) {
			// Hiding switches every linked script off at once. Showing enables the fast ones now
			// and the rest only after the fade finishes.
			foreach (MonoBehaviour script in enableWithObject) {
				script.enabled = false;
			}
			foreach (MonoBehaviour script in enableWithObjectFast) {
				script.enabled = false;
			}
		} else {
			guiTexture.enabled = true;
			foreach (MonoBehaviour script in enableWithObjectFast) {
				script.enabled = true;
			}
		}
		float time = Time.time;
		float totalTime = showTime;
		// Each fade consumes one count, and the count never stays below 0. The ramp still divides
		// by showTime, so a shorter override ends with a jump to the final alpha.
		if (nextShowCount-- > 0) {
			totalTime = nextShowTime;
		}
		if (nextShowCount < 0) {
			nextShowCount = 0;
		}
		while (Time.time - time < totalTime) {
			if (show) {
				alpha = (Time.time - time) / showTime;
			} else {
				alpha = 1f - (Time.time - time) / showTime;
			}
			yield return null;
		}
		alpha = show ? 1 : 0;

		if (show) {
			foreach (MonoBehaviour script in enableWithObject) {
				script.enabled = true;
			}
		} else {
			guiTexture.enabled = false;
			enabled = false;
			
			inDynamic = false;
		}
	}
	
	/// <summary>
	/// Restarts the size animation on drag start, whenever the pointer crosses the rect edge, and
	/// at drag end. It grows only while the pointer is inside and the drag is not ending. The
	/// coroutine is stopped by name because it was started by name.
	/// </summary>
	protected void elaborateInput(bool firstCall, bool inArea, bool end) {
		if (firstCall || isGrowing != inArea || end) {
			isGrowing = inArea;
			StopCoroutine("doAnimation");
			StartCoroutine("doAnimation", inArea && !end);
		}
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		elaborateInput(info.start, rect.Contains(info.endPos), info.stop);
		
		// Every component on this object that defines ActionSelected receives it, for example
		// LoadScene.
		if (info.stop && rect.Contains(info.endPos)) {
			// chiamo il metodo dello script collegato, se presente
			SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Each frame changes size by deltaTime/resizeTime*resizeFactor, so a full grow takes
	/// resizeTime seconds. Example: with factor 0.2 and time 0.2 at 60 fps, each step is about
	/// 0.0167, reaching 1.2 after 12 frames.
	/// </summary>
	protected IEnumerator doAnimation(bool grow) {
		while (true) {
			yield return 0;
			float factor = Time.deltaTime / resizeTime * resizeFactor;
			if (grow) {
				size += factor;
			} else {
				size -= factor;
			}
			size = Mathf.Clamp(size, 1f, 1f + resizeFactor);
			transform.localScale = originalScale * size;
			if (grow && size >= 1f + resizeFactor) {
				break;
			} else if (!grow && size <= 1f) {
				break;
			}
		}
	}
}
