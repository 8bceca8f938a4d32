/*
 * Runs one step of a treatment each time act is called: either a timed thermometer minigame or the
 * start of a cure. For the minigame, a coroutine fades the thermometer GUI in, fills its progress
 * texture over minigameSeconds, fades it out through hideFunction, and then poses the thermometer
 * animation at a random reading taken from the fever or no-fever range. While the minigame runs,
 * the object sits on the back stack, so a back press calls back(), which stops the coroutine and
 * hides the GUI. The showed flag lets hideFunction skip the fade when nothing is on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IllnessObject : MonoBehaviour, ObjectViewer.Draggable, IBackStack
{
	public int illness;
	public IllnessObjective objective;
	public IllnessObject termometer;
	public GameObject termometerGUI;
	public MaskableGraphic termometerGraphic;
	public ProgressiveTexture termometerGUIProgressiveTexture;
	public float showHideSeconds;
	public float minigameSeconds;
	public Transform child;
	public InputObject[] permanentInputs;
	protected InputStack inputStack;
	public FullscreenPlane plane;
	public ObjectViewer viewer;
	public Animation termometerAnimation;
	public int feverIllness;
	public float minTemperatureWithoutFever;
	public float maxTemperatureWithoutFever;
	public float minTemperatureWithFever;
	public float maxTemperatureWithFever;
	public IllnessObject route;
	public FeedMedicine feeder;
	protected CharacterBase characterBase;
	protected bool showed;
	protected System.Random r = new System.Random();
	/// <summary>
	/// Cancels any running minigame or fade coroutine, leaves the back stack and hides the GUI at
	/// once, without a fade.
	/// </summary>
	protected void stopTermometer ()
	{
		StopAllCoroutines ();
		BackStack.getBackStack ().removeElement (this);
		termometerGUI.SetActive (false);
	}
	protected void startTermometer ()
	{
		StartCoroutine (termometerFunction ());
	}
	public void act() {
		if (characterBase == null)
			characterBase = child.GetComponentInChildren<CharacterBase>();
		// A non-null route hands the whole action to another object, so none of this object's own
		// steps run.
		if (route != null) {
			route.act();
			return;
		}
		// A negative illness marks the thermometer object, and the minigame restarts from the
		// beginning rather than running alongside an earlier one.
		if (illness < 0) {
			stopTermometer();
			startTermometer();
		} else {
			// The state is read, changed and assigned back as a whole, so the new curingIllness
			// value reaches characterBase.
			CharacterBase.State s = characterBase.state;
			s.curingIllness = true;
			characterBase.state = s;
			// Without a feeder the cure completes at once through feedTerminated; with a feeder,
			// what follows is left to feeder.act.
			if (feeder == null)
				feedTerminated();
			else
				feeder.act();
		}
	}
	public void feedTerminated ()
	{
		GetComponent<ObjectViewerInfo> ().consume ();
		objective.startDone ();
	}
	protected IEnumerator termometerFunction() {
		BackStack.getBackStack ().addToStack (this);
		termometerGUIProgressiveTexture.factor = 0;
		termometerGUI.SetActive (true);
		// Inputs are only disabled when permanentInputs is non-empty, and hideFunction re-enables
		// them under the same condition.
		if (permanentInputs.Length != 0) {
			if (inputStack == null)
				inputStack = SwapScene.GetScene ().inputStack;
			inputStack.disableInputs (permanentInputs, true);
		}
		float time = Time.time;
		showed = true;
		while (Time.time - time < showHideSeconds) {
			{
				Color c = termometerGraphic.color;
				// Alpha ramps from 0 to 1; for example, with showHideSeconds 0.5, a point 0.25 s
				// in gives alpha 0.5.
				c.a = Mathf.Clamp01 ((Time.time - time) / showHideSeconds);
				termometerGraphic.color = c;
			}
			yield return null;
		}
		{
			// The last loop frame can stop short of full opacity, so alpha is set to exactly 1
			// afterwards.
			Color c = termometerGraphic.color;
			c.a = 1;
			termometerGraphic.color = c;
		}
		time = Time.time;
		while (Time.time - time < minigameSeconds) {
			termometerGUIProgressiveTexture.factor = (Time.time - time) / minigameSeconds;
			yield return null;
		}
		termometerGUIProgressiveTexture.factor = 1;
		// Waiting on hideFunction means the reading is shown only after the GUI has faded out.
		yield return StartCoroutine (hideFunction ());
		objective.termometerGiven = true;
		BackStack.getBackStack ().removeElement (this);
		// Speed 0 freezes the clip, so setting normalizedTime and sampling holds the thermometer
		// at one fixed frame that stands for the reading.
		AnimationState animState = termometerAnimation.PlayQueued (termometerAnimation.clip.name, QueueMode.CompleteOthers);
		animState.speed = 0;
		float min, max;
		if (objective.currentDisease != feverIllness) {
			min = minTemperatureWithoutFever;
			max = maxTemperatureWithoutFever;
		} else {
			min = minTemperatureWithFever;
			max = maxTemperatureWithFever;
		}
		// Uniform pick in [min, max], clamped to 0..1; for example, min 0.4, max 0.6 and
		// NextDouble 0.5 give 0.5 of the clip.
		animState.normalizedTime = Mathf.Clamp01((float)(r.NextDouble() * (max - min) + min));
		termometerAnimation.Sample ();
		viewer.expand ();
	}
	protected IEnumerator hideFunction() {
		if (!showed)
			yield break;
		float time = Time.time;
		while (Time.time - time < showHideSeconds) {
			{
				Color c = termometerGraphic.color;
				c.a = Mathf.Clamp01 (1 - (Time.time - time) / showHideSeconds);
				termometerGraphic.color = c;
			}
			yield return null;
		}
		{
			Color c = termometerGraphic.color;
			c.a = 0;
			termometerGraphic.color = c;
		}
		termometerGUI.SetActive (false);
		if (permanentInputs.Length != 0)
			inputStack.enableInputs ();
		showed = false;
	}
	/// <summary>
	/// A thermometer object can always be dragged; a cure object only when it matches the current
	/// disease and, if it has a thermometer, after the reading has been taken.
	/// </summary>
	bool ObjectViewer.Draggable.draggable() {
		return illness < 0 || (objective.currentDisease == illness && (termometer == null || objective.termometerGiven));
	}
	/// <summary>
	/// Returning true reports the back press as handled.
	/// </summary>
	bool IBackStack.back() {
		stopTermometer();
		StartCoroutine(hideFunction());
		return true;
	}
}
