/*
 * Runs a hug sequence that moves the camera from its current view to a pose tied to the baby,
 * holds the baby on a joint while InputHugBaby reacts to device motion, and later plays the same
 * moves in reverse. act() saves the camera pose, locks inputs, hides renderers and starts
 * animation1. Update waits for animation1 to end, reparents the baby to joint and runs animation2,
 * after which terminate() re-enables input. stop(), reached through stopMotion or IBackStack.back,
 * runs animation2 and then animation1 backwards. The coroutines only raise flags, and Update
 * consumes them to run updateStop and terminateStop on a later frame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(InputHugBaby))]
public class HugBaby : AreaActionBase, IBackStack {

	// clip di animazione
	public Animation cameraAnimator;
	public AnimationClip firstClip;
	public AnimationClip secondClip;
	public AnimationClip firstClipReverse;
	public AnimationClip secondClipReverse;

	public Transform joint;
	public Transform baby;
	/// <summary>
	/// Value matched against Reference.reference under baby to pick the camera's target pose in
	/// reinitialize.
	/// </summary>
	public int referenceEnding;

	public bool permitBack = true;

	// segnali sequenza
	public SequenceWait sequenceWait;
	public SequenceWait stopSequenceWait;
	public SequenceWait stopCryingSequenceWait;

	// barra oggetto di rotazione
	public BarDragInfo bar;

	// bottoni di azione
	public GameObject button;

	// trasformate d'origine
	public Transform baseParent;
	public bool feed;
	public GameObject feedButton;
	public Transform rotateCamera;
	public CameraRotation mainCamera;

	// possibile tornare indietro solamente se il bimbo non piange
	public bool backOnlyAfterStopCrying;

	// stato del pianto
	public bool crying;

	public GUIInfo guiInfo;

	[HideInInspector]
	public bool lockedWithAction;

	public Renderer[] objectsToHide;

	/// <summary>
	/// Range passed to CharacterBase.stopCry when the baby is calmed and sleep is false.
	/// </summary>
	public float minimumStopCrying = 3f;
	public float maximumStopCrying = 30f;

	/// <summary>
	/// When false, stopMotion does nothing, so the hug ends only through the back stack.
	/// </summary>
	public bool backWithStopMotion = true;
	protected bool stopped;
	protected bool wait;
	protected bool stopWait;

	protected Quaternion baseRotation;
	protected float baseTime;

	public Vector3 displacementVector;

	/// <summary>
	/// Raised by coroutines when a reverse step ends; Update reads and clears them so the next
	/// stage starts from Update.
	/// </summary>
	protected bool playUpdateStop;
	protected bool playTerminateStop;
	protected bool playTerminate;

	public Sonaglio sonaglio;

	protected bool goBack;
	protected BackStack backStack;

	protected InputStack inputStack;
    protected CharacterBase characterBase;
    protected bool inAnimation;

	public CameraRotation cameraRotation;

	public Transform cameraPosition;
	/// <summary>
	/// Child of baby whose Reference matches referenceEnding; the camera eases to it in animation1,
	/// and reinitialize finds it when it is still null.
	/// </summary>
	protected Transform endingTransformation;

	public EaserEase curve;
	
	public float animation1Time = 2f;
	public float animation2Time = 1f;

	public ButtonInput buttonForMilk;

	public ObjectViewer viewerForMilk;
	
	/// <summary>
	/// Camera pose recorded by act; animation1 eases away from it and its reverse returns to it.
	/// </summary>
	protected Vector3 startingPosition;
	protected Quaternion startingRotation;

	public bool sleep;

	/// <summary>
	/// Back-stack entry removed from the stack when the stop sequence finishes, then cleared.
	/// </summary>
	public IBackStack animationToGoBack;

	/// <summary>
	/// Receives a "hugTerminated" message once the stop sequence ends, then is cleared.
	/// </summary>
	[HideInInspector]
	public GameObject animationHugNextReceiver;

	/// <summary>
	/// Switched off by act and, when reenablingDisable is set, back on in terminateStop.
	/// </summary>
	public MonoBehaviour[] disabled;
	public bool reenablingDisable = true;

	[HideInInspector]
	public bool stopping;

	protected void Start () {
	
		backStack = BackStack.getBackStack();
	}

	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Use;
		}
	}

	/// <summary>
	/// Sets every renderer in objectsToHide to the opposite of hide.
	/// </summary>
	protected void hideObjects(bool hide) {

		foreach (Renderer r in objectsToHide) {

			r.enabled = !hide;
		}

	}
	
	/// <summary>
	/// Plays firstClip on cameraAnimator and, over that clip's length, returns the camera rotation
	/// to neutral through reset.
	/// </summary>
	protected void feedAct() {

		cameraAnimator.Play(firstClip.name);

		reset(firstClip.length);
	}

	/// <summary>
	/// Camera pose reached at the end of animation1; animation2 moves away from it and reverse
	/// animation1 starts from it.
	/// </summary>
	protected Vector3 refBedPosition;
	protected Quaternion refBedRotation;

	/// <summary>
	/// Eases cameraPosition from startingPosition toward either endingTransformation or, with
	/// reverse, the bed pose; reverse callers also run t from 1 to 0, so the camera travels from
	/// the bed pose back to startingPosition.
	/// </summary>
	protected void interpolate1(float t, bool reverse = false) {

		Vector3 endPosition = reverse ? refBedPosition : endingTransformation.position;
		Quaternion endRotation = reverse ? refBedRotation : endingTransformation.rotation;

		cameraPosition.position = Easer.EaseVector3(curve, startingPosition, endPosition, t);
		cameraPosition.rotation = Easer.EaseQuaternion(curve, startingRotation, endRotation, t);
	}

	protected void interpolate2(float t) {
		
		cameraPosition.position = Easer.EaseVector3(curve, refBedPosition, refBedPosition + displacementVector, t);
	}

	protected bool isPlaying;
	protected bool isPlaying2;

	/// <summary>
	/// Drives interpolate1 over animation1Time seconds, snaps to the end, then stores the ending
	/// pose as the bed pose. With animation1Time 2 and 0.5 s elapsed, t is 0.25, or 0.75 when
	/// reversed. isPlaying stays true until the snap, and Update polls it.
	/// </summary>
	protected IEnumerator animation1(bool reverse = false) {
		
		float startingTime = Time.time;
		
		isPlaying = true;
		while (Time.time - startingTime < animation1Time) {
			
			float t = (Time.time - startingTime) / animation1Time;
			
			if (reverse) {
				
				t = 1f - t;
			}
			
			interpolate1(t, reverse);
			
			yield return null;
			
		}
		
		interpolate1(reverse ? 0 : 1);
		
		isPlaying = false;

		refBedPosition = endingTransformation.position;
		refBedRotation = endingTransformation.rotation;
	}
	
	/// <summary>
	/// Same timing as animation1 but over animation2Time, moving the camera between the bed pose
	/// and the bed pose plus displacementVector; isPlaying2 marks the run.
	/// </summary>
	protected IEnumerator animation2(bool reverse = false) {
		
		float startingTime = Time.time;
		
		isPlaying2 = true;
		while (Time.time - startingTime < animation2Time) {

			float t = (Time.time - startingTime) / animation2Time;
			
			if (reverse) {
				
				t = 1f - t;
			}
			
			interpolate2(t);
			
			yield return null;
			
		}
		
		interpolate2(reverse ? 0 : 1);
		
		isPlaying2 = false;
	}

	/// <summary>
	/// Takes the first Reference under baby whose reference equals referenceEnding; if none
	/// matches, endingTransformation keeps its previous value.
	/// </summary>
	public void reinitialize() {

		Reference[] references = baby.GetComponentsInChildren<Reference>();
		
		foreach (Reference r in references) {
			
			if (r.reference == referenceEnding) {
				
				endingTransformation = r.transform;
				break;
			}
			
		}

	}

	public override void act() {
		
		if (endingTransformation == null) {

			reinitialize();
		}

		isPlaying = false;
		isPlaying2 = false;
		
		// Captured before anything moves so that reverse animation1 can return here.
		startingPosition = cameraPosition.position;
		startingRotation = cameraPosition.rotation;

		if (cameraRotation.actived) {
			
			cameraRotation.back();
		}

		// disabilita oggetti
		foreach(MonoBehaviour m in disabled) {

			m.enabled = false;
		}

		stopping = false;

		// inAnimation makes IBackStack.back refuse until terminate clears it; wait tells Update to
		// watch for the end of animation1.
		inAnimation = true;
		backStack.addToStack(this);
		wait = true;
		stopWait = true;
		stopped = false;
		backStack.locked = true;

		if (inputStack == null) {
			
			inputStack = SwapScene.GetScene().inputStack;
		}
		
		// Inputs on the scene stack stay off until terminate or terminateStop enables them again.
		inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null, true);
		
		hideObjects(true);
		
		// animazione fissa di avvicinamento dal punto di vista attivo al punto di vista dell'hug
		StartCoroutine(animation1());
		
		guiInfo.place = GUIState.Place.Bed;
		guiInfo.change();

		if (sonaglio != null) {
			
			sonaglio.stop();
		}

		// putting stats on prehugging
		if (characterBase == null) {
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		}
		
		// The state is read, changed and written back whole through fastState; the hugging flag
		// below follows the same pattern.
		CharacterBase.State characterBaseState = characterBase.fastState;
		characterBaseState.preHugging = true;
		characterBase.fastState = characterBaseState;
	}

	/// <summary>
	/// Called by InputHugBaby when motion calms the baby. It releases stopCryingSequenceWait, then
	/// either puts the character to sleep or stops its crying using the
	/// minimumStopCrying–maximumStopCrying range, and clears crying so back() can be allowed.
	/// </summary>
	public void stopCrying() {

		if (stopCryingSequenceWait != null) {
			
			stopCryingSequenceWait.terminated = true;
		}

		if (characterBase == null) {
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		}
		
		if (sleep) {
			
			characterBase.sleepNow();
		} else {
			
			characterBase.stopCry(minimumStopCrying, maximumStopCrying);
		}
		
		crying = false;
	}

	/// <summary>
	/// Starts the main camera's rotation reset and slerps rotateCamera's local rotation to identity
	/// over time seconds, yielding before each step. With time 2 and one second elapsed, t is 0.5;
	/// t is clamped to 1, so the loop ends exactly on identity.
	/// </summary>
	protected IEnumerator doReset(float time) {
		
		mainCamera.resetRotation(time);
		
		float startTime = Time.time;
		Quaternion startRotation = rotateCamera.localRotation;
		
		while (true) {
			
			yield return false;
			
			float t = Mathf.Min(1f, (Time.time - startTime) / time);
			
			rotateCamera.localRotation = Quaternion.Slerp(startRotation, Quaternion.identity, t);
			
			if (t == 1f) {
				
				break;
			}
		}
	}
	
	protected void reset(float time) {
		
		StartCoroutine(doReset(time));
	}
	
	/// <summary>
	/// Called when motion stops. It returns without stopping while backWithStopMotion is off,
	/// lockedWithAction is set, the milk viewer is expanded, the milk button is being dragged, or
	/// the scene Sequence is in tutorial.
	/// </summary>
	public void stopMotion() {
		
		if (!backWithStopMotion || lockedWithAction) {
			return;
		}
		
		if (viewerForMilk != null) {
			
			if (viewerForMilk.expanded) {
				
				return;
			}
		}
		
		if (buttonForMilk != null) {
			
			if (buttonForMilk.inDrag) {
				return;
			}
		}
		
		Sequence sequence = SwapScene.GetScene().GetComponentInChildren<Sequence>();
		
		if(sequence.tutorial) {
			return;
		}

		stop();
	}

    /// <summary>
    /// Starts the reverse path: disables InputHugBaby, saves its rotation, resets the camera
    /// rotation over the reverse clip length and runs animation2 backwards. playUpdateStop then
    /// hands over to updateStop in Update.
    /// </summary>
    public void stop() {

		stopping = true;
		
		guiInfo.place = GUIState.Place.Bed;
		guiInfo.change();
		
		backStack.locked = true;
		
		InputHugBaby input = GetComponent<InputHugBaby>();

		input.enabled = false;
		
		stopped = true;
		
		baseRotation = input.rotation;
		baseTime = Time.time;

		// animazioni reverse
		float backTime = secondClip.length;		
		
		// Uses secondClipReverse's length when it is set; this value only sets how long the
		// rotation reset takes.
		if (secondClipReverse != null) {
			
			backTime = secondClipReverse.length;
		}
		
		reset(backTime);
		
		GetComponent<InputHugBaby>().enabled = false;

		if (characterBase == null) {
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		}

		StartCoroutine(playUpdateStopCoroutine(backTime));
	}

	/// <summary>
	/// Waits for reverse animation2 to finish, then raises playUpdateStop for Update.
	/// </summary>
	protected IEnumerator playUpdateStopCoroutine(float time) {
		
		yield return StartCoroutine(animation2(true));
		
		playUpdateStop = true;
	}

	/// <summary>
	/// Waits for reverse animation1 to finish, then raises playTerminateStop for Update.
	/// </summary>
	protected IEnumerator playTerminateStopCoroutine(float time) {
		
		yield return StartCoroutine(animation1(true));
		
		playTerminateStop = true;
	}

	/// <summary>
	/// After forward animation2 ends, raises playTerminate and calls terminate directly.
	/// </summary>
	protected IEnumerator playTerminateCoroutine(float time) {
		
		yield return StartCoroutine(animation2(false));
		
		playTerminate = true;
		
		terminate();
		
	}

    /// <summary>
    /// Ends the forward move: releases sequenceWait, enables InputHugBaby so motion input begins,
    /// unlocks the back stack, switches the GUI to Hug, re-enables inputs and saves the scene data.
    /// </summary>
    protected void terminate() {

		if (sequenceWait) {
			
			sequenceWait.terminated = true;
		}
		
		GetComponent<InputHugBaby>().enabled = true;
		backStack.locked = false;

		if (inputStack == null) {
			
			inputStack = SwapScene.GetScene().inputStack;
		}

		guiInfo.place = GUIState.Place.Hug;
		guiInfo.change();
		
		inputStack.enableInputs();

        waitTerminate = false;

		// putting stats on hugging
		if (characterBase == null) {
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		}

		inAnimation = false;
		backStack.locked = false;

		MySceneManager.getCurrent().data.save();
    }
	
	public void setupHugAction() {

		guiInfo.inHugAction = true;
		guiInfo.change();
	}

	protected bool waitTerminate;

	/// <summary>
	/// Final step of the reverse path: releases stopSequenceWait, restores the GUI and inputs,
	/// unlocks the stack, clears hugging and preHugging, lets the character cry again and notifies
	/// animationHugNextReceiver.
	/// </summary>
	protected void terminateStop() {
		
		GetComponent<InputHugBaby>().enabled = false;

		if (stopSequenceWait != null) {
			
			stopSequenceWait.terminated = true;
		}
		
		if (inputStack == null) {
			
			inputStack = SwapScene.GetScene().inputStack;
		}
        
        guiInfo.inHugAction = false;
        guiInfo.place = GUIState.Place.Bed;
        guiInfo.change();
         
		inputStack.enableInputs();
        
		inAnimation = false;
		backStack.locked = false;

		// The entry is removed here only when the stop did not come through back().
		if (!goBack) {
			backStack.removeElement(this);
		}

		goBack = false;

		// can re-start cry
		characterBase.canStartCry();

		CharacterBase.State characterBaseState = characterBase.state;
		characterBaseState.hugging = false;
		characterBase.fastState = characterBaseState;

		if (reenablingDisable) {

			// re-enable disabled objects
			foreach(MonoBehaviour m in disabled) {
				
				m.enabled = true;
			}
		}
		
		if (animationToGoBack != null) {

			backStack.removeElement(animationToGoBack);
			animationToGoBack = null;
		}
		
		if (animationHugNextReceiver) {
			
			animationHugNextReceiver.SendMessage("hugTerminated");
			animationHugNextReceiver = null;
		}

		// putting stats on hugging
		if (characterBase == null) {
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		}
		
		CharacterBase.State characterBaseState2 = characterBase.state;
		characterBaseState2.preHugging = false;
		characterBase.fastState = characterBaseState2;

		InputHugBaby inputHugBaby = GetComponent<InputHugBaby>();
		// Re-arms InputHugBaby so that its next enable can calm the baby again.
		inputHugBaby.canStopCrying = true;
	}
	
	/// <summary>
	/// Runs after reverse animation2. It puts baby back under baseParent at zero local offset and
	/// shows the hidden renderers. Without feed it starts reverse animation1 toward terminateStop;
	/// with feed it stays on the bed view and only restores the GUI and inputs.
	/// </summary>
	protected void updateStop() {
		
		baby.parent = baseParent;
		baby.localPosition = Vector3.zero;
		baby.localRotation = Quaternion.identity;
		
		float backTime = firstClip.length;
		
		if (firstClipReverse != null) {
			
			backTime = firstClipReverse.length;
		}
		
		hideObjects(false);

		if (!feed) {

			StartCoroutine(playTerminateStopCoroutine(backTime));
		} else {

			if (inputStack == null) {
				
				inputStack = SwapScene.GetScene().inputStack;
			}
			
			guiInfo.place = GUIState.Place.Bed;
			guiInfo.subCamera = false;
			guiInfo.change();
			
			inputStack.enableInputs();

			goBack = false;
		}
	}
	
	/// <summary>
	/// While not stopped, Update returns early until act has set wait and animation1 has ended. The
	/// stop flags below are therefore reached only once stopped is set, or in the frame that starts
	/// animation2.
	/// </summary>
	protected void Update () {

		if (!stopped) {
		
			if (!wait) {
			
				return;
			}
			
			// controllo se devo terminare la surpsa
			if (isPlaying) { // NON ANCORA TERMINATA
				
				return;
			}
			
			wait = false;
			waitTerminate = true;
			
			guiInfo.place = GUIState.Place.Bed;
			guiInfo.change();

			// putting stats on hugging
			if (characterBase == null) {
				characterBase = baby.GetComponentInChildren<CharacterBase>();
			}

			CharacterBase.State characterBaseState = characterBase.state;
			characterBaseState.hugging = true;
			characterBase.fastState = characterBaseState;

			// The baby follows joint from here until updateStop puts it back under baseParent.
			baby.parent = joint;
			
			StartCoroutine(playTerminateCoroutine(secondClip.length));
		}
		
		// terminazione animazione stop
		if (playTerminateStop) {
			
			if (!isPlaying) {
				
				terminateStop();
				playTerminateStop = false;
			}
		}
		
		// terminazione animazione update
		if (playUpdateStop) {
			
			if (!isPlaying2) {
				
				updateStop();
				playUpdateStop = false;
			}
		}
	}
	
	#region IBackStack implementation

	/// <summary>
	/// Refuses with false during animations, while lockedWithAction is set, when permitBack is off,
	/// or while crying with backOnlyAfterStopCrying set. Otherwise it marks goBack, starts stop,
	/// disables inputs and returns true.
	/// </summary>
	bool IBackStack.back ()
	{
		if (inAnimation) {
			return false;
		}

		if (lockedWithAction) {
			return false;
		}

		if (!permitBack) {
			return false;
		}

		if (crying && backOnlyAfterStopCrying) {
			return false;
		}
		
		goBack = true;
		stop();

		if (inputStack == null) {
			
			inputStack = SwapScene.GetScene().inputStack;
		}
		
		inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null, true);
		
		backStack.locked = true;
		
		return true;
	}

	#endregion

}
