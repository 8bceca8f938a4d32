/*
 * Runs the carpet mini-game. endPlayAnimationUse(false) disables inputs and runs start, which
 * fades, shows the game objects, sets up the coin monitor and shower, parks child at target and
 * then polls. Objects picked in objectSelectedExtra and dropped in objectAdded queue in
 * waitingObjects. Once the count has stayed still for waitForDrags with showerBar not dragging,
 * each queued object plays babyMovement in random order and earns a coin. After at least one game,
 * when no object is positionable, goBackLater leaves through backStack;
 * startPlayAnimationUse(true) runs stop, which undoes the setup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Utilities;

public class CarpetAction : MonoBehaviour
{
	public GameObject[] hideObjects, showObjects;

	public Transform child;
	public Transform target;
	public Transform backTarget;

	public FullscreenFade fadeCamera;
	public float fadeTime = 1f;

	public float waitAtEnd = 1;
	public float waitForWalking = 1;
	public float waitForDrags = 1;

	public Ciuccio[] ciucci;
	public BarDragInfo[] bars;

	public HelpAction helpAction;
	public HelpSlides slides;
	public string objectsDataString;

	protected bool ended = true;
	protected InputStack inputStack;

	public InputObject[] inputs;
	public InputSpecialization input;
	public PlayAnimationUse playAnimation;
	[HideInInspector]
	public bool terminateSlides;

	public ObjectViewer exclusiveShower;
	public BarDragInfo showerBar;
	public Transform centralTarget;

	protected bool canGoBack;

	protected List<CarpetObject> waitingObjects = new List<CarpetObject>();
	protected BackStack backStack;
	public SlotPositioning[] games;
	public GameObject[] coins;
	public Objective[] showCoins;
	public TextMonitor coinMonitor;
	public Transform objectsReference;
	public GameObject[] backActions;

	protected ObjectsData objectsData;
	protected bool gameStarted;
	protected CharacterBase characterBase;
	protected SimpleWalkCycle walkCycle;
	protected bool completedObjective;
	protected Character character;
	protected IEnumerator currentAnimation;
	protected GameObject[] oldExtraReceivers;

	protected System.Random r = new System.Random();

	protected CarpetObject[] allObjects;
	protected bool oldFastRotation;

	protected CarpetObject currentCarpetObject;
	protected CarpetObject currentObject;
	protected ObjectViewerInfo currentInfo;

	protected void Start() {
		backStack = BackStack.getBackStack();

		SwapScene s = SwapScene.GetScene(transform);
		// The entry named objectsDataString is cast with as, so an entry of another type yields
		// null here.
		objectsData = s.data[objectsDataString].data as ObjectsData;

		inputStack = s.inputStack;
		characterBase = child.GetComponentInChildren<CharacterBase>();
		walkCycle = child.GetComponentInChildren<SimpleWalkCycle>();
		allObjects = objectsReference.GetComponentsInChildren<CarpetObject>(true);
		removeObjects();
	}

	protected void setup(bool show) {
		foreach (GameObject a in hideObjects) {
			a.SetActive(!show);
		}

		foreach (GameObject a in showObjects) {
			a.SetActive(show);
		}

		if (input != null) {
			input.enabled = show;
		}

		if (helpAction != null) {
			helpAction.actived = !show;
		}

		if (slides != null) {
			slides.actived = show;
			slides.stop();
		}

		// Showing clears the drop queue so objects from an earlier session are not played.
		if (show) {
			waitingObjects = new List<CarpetObject>();
		}
	}

	protected void addCoin(CarpetObject carpetObject) {
		int shift = coinMonitor.shift;

		carpetObject.referenceCoin.trigger(null, null);
		coinMonitor.finalize();
		// The previous shift plus one is restored after finalize, so 2 becomes 3 whatever finalize
		// did to it.
		coinMonitor.shift = shift + 1;
	}

	protected IEnumerator fade(bool fadeIn = true) {
		float time = Time.time;

		if (fadeIn) {
			backStack.locked = true;
		}


		// Because of the first yield, factor is first written one frame after starting. With
		// fadeTime 1 and 0.25 s elapsed, factor is 0.25 when fading in and 0.75 when fading out.
		while (true) {
			yield return null;

			float t = Mathf.Clamp((Time.time - time) / fadeTime, 0, 1);
			if (!fadeIn) {
				t = Mathf.Clamp(1f - t, 0, 1);
			}

			fadeCamera.factor = t;

			// A fade-in locks backStack and only a completed fade-out unlocks it, so a fade-in
			// with no later fade-out keeps it locked.
			if (t >= 1 && fadeIn || t <= 0 && !fadeIn) {
				if (!fadeIn) {
					backStack.locked = false;
				}
				break;
			}
		}
	}

	protected IEnumerator babyMovement(CarpetObject carpetObject) {
		walkCycle.instantRotation (carpetObject.gameTarget);
		// state is read, changed and written back. -1 clears the current game, and gameId later
		// selects this object's game.
		CharacterBase.State s = characterBase.state;
		s.currentGame = -1;
		characterBase.state = s;
		characterBase.setupAnimationNow (false);

		currentCarpetObject = carpetObject;

		// The object's coin stays hidden during its game; addCoin triggers it at the end.
		carpetObject.referenceCoin.gameObject.SetActive (false);

		yield return StartCoroutine ("fade", false);
		yield return new WaitForSeconds (waitForWalking);

		yield return StartCoroutine (walkCycle.goTo (carpetObject.babyTarget, carpetObject.gameTarget, carpetObject.distanceRatio, true, false));

		yield return StartCoroutine ("fade", true);
		walkCycle.stopGoTo ();

		s = characterBase.state;
		s.currentGame = carpetObject.gameId;
		characterBase.state = s;
		characterBase.setupAnimationNow (false);

		Animation[] anims = carpetObject.parentBabyTarget.GetComponentsInChildren<Animation> ();
		foreach (Animation a in anims) {
			a.Stop ();
			a.Rewind ();
			a.Play ();
		}

		AudioSource[] audios = carpetObject.parentBabyTarget.GetComponentsInChildren<AudioSource>();
		foreach (AudioSource a in audios) {
			a.Play ();
		}

		walkCycle.resetBabyPosition ();

		// The child is parented at zero offset under babyTarget so it follows the object's
		// animation while it plays for animationTime.
		child.parent = carpetObject.babyTarget;
		child.localRotation = Quaternion.identity;
		child.localPosition = Vector3.zero;

		walkCycle.baseJoint.localPosition = Vector3.zero;
		walkCycle.baseJoint.localRotation = Quaternion.identity;

		yield return StartCoroutine ("fade", false);
		yield return new WaitForSeconds (carpetObject.animationTime);
		yield return StartCoroutine ("fade", true);

		walkCycle.instantRotation (centralTarget);

		s = characterBase.state;
		s.currentGame = -1;
		characterBase.state = s;
		characterBase.setupAnimationNow (false);

		child.parent = carpetObject.gameTarget;
		child.localRotation = Quaternion.identity;
		child.localPosition = Vector3.zero;

		// Deactivating parentBabyTarget removes the played object. Its animations are then rewound
		// without playing, so the next run starts fresh.
		carpetObject.parentBabyTarget.gameObject.SetActive(false);

		addCoin (carpetObject);

		foreach (Animation a in anims) {
			a.Stop ();
			a.Rewind ();
		}
	}

	protected void objectSelectedExtra(BoxCollider o) {
		GUISync sync = o.GetComponent<GUISync> ();
		if (sync != null && !sync.match) {
			return;
		}

		// A GUISync that does not match drops the selection. Otherwise the object and its info are
		// kept for objectAdded, which relies on them being set first.
		currentObject = o.GetComponentInChildren<CarpetObject> ();
		currentInfo = o.GetComponentInChildren<ObjectViewerInfo> ();
	}

	protected void objectAdded(Transform t) {
		waitingObjects.Add (currentObject);
		currentInfo.insert (false);
	}

	protected CarpetObject peekObject() {
		if (waitingObjects.Count == 0) {
			return null;
		}

		// Picks a random index and removes that entry, so each queued object plays once, in random
		// order; an empty queue gives null.
		int i = r.Next (waitingObjects.Count);
		CarpetObject o = waitingObjects [i];
		waitingObjects.RemoveAt (i);
		return o;
	}

	protected void endPlayAnimationUse(bool reverse) {
		if (reverse) {
			inputStack.enableInputs();
			return;
		}

		// Going forward, inputs are disabled and any earlier start coroutine is replaced with a
		// fresh one.
		inputStack.disableInputs(inputs, true);

		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}

		currentAnimation = start();
		StartCoroutine(currentAnimation);
	}

	protected void startPlayAnimationUse(bool reverse) {
		// Stopping by name only affects coroutines started by name, such as animate.
		StopCoroutine("animate");

		if (!reverse) {
			return;
		}

		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}

		currentAnimation = stop();

		// Stops the start loop and any running fades before stop begins.
		StopAllCoroutines();
		StartCoroutine(currentAnimation);
	}

	protected void removeObjects() {
		foreach (SlotPositioning p in games) {
			p.removeObject ();
		}
	}

	protected IEnumerator start() {
		// Cancels an auto-exit pending from a previous session.
		StopCoroutine("goBackLater");

		yield return StartCoroutine ("fade", true);

		setup(true);
		
		coinMonitor.shift = 0;
		
		// showCoins and games are indexed with coins' indexes, so they need at least coins.Length
		// entries. shift counts the hidden coins: 5 coins with 2 not current give a shift of 2.
		for (int i = 0; i < coins.Length; i++) {
			if (!showCoins[i].current && coinMonitor != null) {
				coinMonitor.shift ++;
			}
			
			games[i].gameObject.SetActive(showCoins[i].current);
			coins[i].SetActive(showCoins[i].current);
			CollectCoin c = coins[i].GetComponentInChildren<CollectCoin>();
			// Collecting components are switched off; this game awards coins through addCoin.
			if (c) c.enabled = false;
		}
		
		if (coinMonitor != null) {
			coinMonitor.extraPoints = 0;
			coinMonitor.alternativeTotal = coins.Length;
			coinMonitor.alternativeMode = true;
			coinMonitor.refreshFast();
		}

		walkCycle.initializePosition ();

		exclusiveShower.exclusiveMode = true;
		// The shower's previous receivers, and below walkCycle.rotateFast, are saved here and
		// restored in stop.
		oldExtraReceivers = exclusiveShower.extraReceivers;
		exclusiveShower.extraReceivers = new GameObject[]{ gameObject };
		
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		foreach (BarDragInfo b in bars) {
			b.instantExpansion(false);
		}

		gameStarted = false;
		canGoBack = true;
		ended = false;

		oldFastRotation = walkCycle.rotateFast;
		walkCycle.rotateFast = true;

		removeObjects();

		foreach (Ciuccio c in ciucci) {
			c.delete();
		}

		StopCoroutine("animate");
		StartCoroutine("animate");

		CharacterBase.State s = characterBase.state;
		s.carpet = true;
		characterBase.state = s;
		characterBase.setupAnimationNow(false);

		yield return StartCoroutine ("fade", false);

		int n = 0;
		float time = Time.time;
		bool endedGame = false;
		bool atLeastOneGame = false;

		// On the first run, the help slides open and the flag is saved through change.
		if (!objectsData.helpCarpetDone) {
			objectsData.helpCarpetDone = true;
			objectsData.change ();
			slides.ButtonClicked ();
        }

		// n is the queue size last seen and time is when it last changed; any change or a shower
		// drag restarts the wait. With waitForDrags 1, a last drop at 3 s starts the games at 4 s
		// or later.
		while (true) {
			if (waitingObjects.Count == 0) {
				n = 0;
				yield return null;

				if (!endedGame) {
					// The end is checked only after a game has played. Once endedGame is true it
					// stays true, so goBackLater starts once.
					if (atLeastOneGame) {
						endedGame = true;
						foreach (CarpetObject o in allObjects) {
						if (o.isPositionable) {
								endedGame = false;
								break;
							}
						}

						if (endedGame) {
							StartCoroutine ("goBackLater");
						}
					}
				}
			} else if (waitingObjects.Count != n || showerBar.currentDragging) {
				time = Time.time;
				n = waitingObjects.Count;
				yield return null;
			} else {
				if (Time.time - time < waitForDrags) {
					yield return null;
					continue;
				}

				// babyMovement begins with a fade-out, so each call expects a finished fade-in
				// before it, which this line and babyMovement's own final fade provide.
				yield return StartCoroutine ("fade", true);

				while (waitingObjects.Count > 0) {
					yield return StartCoroutine (babyMovement (peekObject ()));
					atLeastOneGame = true;
				}

				yield return StartCoroutine ("fade", false);

				n = 0;
				time = Time.time;
			}
		}
	}

	protected IEnumerator goBackLater() {
		canGoBack = false;

		yield return new WaitForSeconds (waitAtEnd);

		backStack.goBack(playAnimation);
	}

	protected IEnumerator stop() {
		ended = true;
		gameStarted = false;

		foreach (GameObject g in backActions) {
			// Every IBackStack component on each backActions object is sent back before the fade.
			foreach (IBackStack back in g.GetComponents<IBackStack>()) {
				backStack.goBack(back);
			}
		}

		yield return StartCoroutine ("fade", true);

		exclusiveShower.exclusiveMode = false;
		exclusiveShower.extraReceivers = oldExtraReceivers;

		// Fetched here in case stop runs before Start has set it.
		if (characterBase == null) {
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}

		setup (false);

		CharacterBase.State s = characterBase.state;
		s.carpet = false;
		s.currentGame = -1;
		characterBase.state = s;
		characterBase.setupAnimationNow (false);

		walkCycle.stopGoTo ();
		walkCycle.rotateFast = oldFastRotation;
		walkCycle.resetBabyPosition ();

		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		walkCycle.baseJoint.localPosition = Vector3.zero;
		walkCycle.baseJoint.localRotation = Quaternion.identity;

		removeObjects ();

		if (coinMonitor != null) {
			coinMonitor.alternativeMode = false;
			coinMonitor.finalize();
			coinMonitor.refreshFast();
		}

		foreach (GameObject o in coins) {
			o.SetActive(false);
		}

		foreach (SlotPositioning s2 in games) {
			s2.gameObject.SetActive(false);
			foreach (GameObject o in s2.objectsToHide) {
				o.gameObject.SetActive(false);
			}
		}

		yield return StartCoroutine ("fade", false);
	}

	protected IEnumerator animate() {
		yield break;
	}
}
