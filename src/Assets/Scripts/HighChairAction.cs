/*
 * Runs a high-chair feeding game. A forward PlayAnimation ending starts the start coroutine, and a
 * reverse one beginning starts stop. Each fades the screen, moves the child between target and
 * backTarget, swaps scene objects and help modes, and sets the high-chair state flags. While
 * seated, a hunger value from 0 to 100 rises with item bonuses and falls at each tryToEat.
 * Successful spoons and attempts are counted, and OnGUI draws them with the hunger indicator. When
 * attempts run out or spoons reach the last number texture, goBack returns after a delay, and a
 * completed objective reopens the book on the way out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HighChairAction : MonoBehaviour {

	public float fadeTime = 1;
	public GameObject[] hideObjects;
	public GameObject[] showObjects;
	public Transform child;
	public Transform target;
	public Transform backTarget;
	public FullscreenFade fadeCamera;
	public Ciuccio[] ciucci;
	public bool contractBarsAtStart = false;
	public BarDragInfo[] bars;
	public string objectsDataString;
	public Texture bar;
	public Texture overlay;
	public Texture[] spoonsNumbers;
	public Texture spoonLife;
	public Texture indicator;
	public float barSize = 0.1f;
	public float barPosition = 0.8f;
	public float heightCorrector = 0.25f;
	public float relativeYForMiniSpoons;
	public float spoonSize = 0.1f;
	public float[] relativeXsForMiniSpoons;
	public float indicatorSize = 0.1f;

	public EaserEase bonusCurveIn;
	public EaserEase bonusCurveOut;

	public EaserEase eatCurveIn;
	public EaserEase eatCurveOut;
	public float eatCenter = 20;
	public float eatHalfSize = 10;
	
	public EaserEase initialHungryCurveIn;
	public EaserEase initialHungryCurveOut;
	public float initialHungryCenter = 20;
	public float initialHungryHalfSize = 10;
	public float goBackDelay = 2;
	
	public PlayAnimation playAnimation;
	
	public ObjectiveHighChair objective;

	public GameObject[] objectsToPlay;
	public Animation plate;
	public ChildAnimationOnDragWater water;
	public GameObject bookBar;
	public MyButton bookButton;
	public DragAnimation[] bookCloseAnimations;
	public DragAnimation[] bookOpenAnimations;

	public HelpAction helpAction;
	public HelpSlides slides;
	public ObjectViewer[] viewers;

	/// <summary>
	/// One random source for bonuses, eating amounts, initial hunger and spoon success.
	/// </summary>
	protected System.Random r = new System.Random ();
	/// <summary>
	/// Items already counted: non-stable ones are cleared after every spoon, stable ones only when
	/// a new session starts.
	/// </summary>
	protected HashSet <ObjectViewerInfo> givenBonuses = new HashSet<ObjectViewerInfo>();
	protected HashSet <ObjectViewerInfo> givenStableBonuses = new HashSet<ObjectViewerInfo>();
	
	[HideInInspector]
	public int spoons;
	[HideInInspector]
	public float hungry;
	[HideInInspector]
	public int spoonsGiven;
	[HideInInspector]
	public float bonuses;
	[HideInInspector]
	public float permanentBonuses;
	
	protected ObjectsData objectsData;

	protected InputStack inputStack;
	protected CharacterBase characterBase;
	protected IEnumerator currentAnimation;

	protected bool showBars;
	protected Rect barRect;
	protected Rect[] miniSpoonRects;
	protected float indicatorMax;

	public float showedHungry {
		// Hunger scaled to 0..1, used as the indicator's interpolation factor.
		get { return (getBar() / 100f); }
	}

	protected CharacterManageDresses dresses;
	protected BackStack backStack;
	protected bool completedObjective = false;

	public void setupPlate(float t) {
		// Plays the plate clip at once, then sets its speed to 0 so the plate holds the pose at
		// normalized time t.
		AnimationState s = plate.PlayQueued (plate.clip.name, QueueMode.PlayNow);
		s.normalizedTime = t;
		s.speed = 0;
	}
	
	// Use this for initialization
	protected void Start () {
		// Layout uses the screen size once, here. With width 1000 and barSize 0.5, the bar is 500
		// wide at x 250, and its height follows the bar texture's aspect times heightCorrector.
		float barWidth = barSize * Screen.width;
		float barX = (1.0f - barSize) * Screen.width / 2.0f;
		
		float relativeHeight = (float)bar.height / (float)bar.width * heightCorrector;

		float barHeight = relativeHeight * barWidth;
		float barY = Screen.height * barPosition - barHeight / 2;
		// Ratio of bar texture to screen width; dividing the spoon texture size by it scales mini
		// spoons along with the bar.
		float factor = (float)bar.width / (float)Screen.width;

		barRect = new Rect (barX, barY, barWidth, barHeight);
		miniSpoonRects = new Rect [relativeXsForMiniSpoons.Length];

		int counter = 0;
		foreach (float x in relativeXsForMiniSpoons) {
			miniSpoonRects [counter++] = new Rect (x * Screen.width, barY + relativeYForMiniSpoons * Screen.height, spoonLife.width / factor * spoonSize, spoonLife.height / factor * spoonSize);
		}
		
		// Right end of the indicator's travel: with width 1000, indicatorSize 0.05 and barWidth
		// 500 it is 450 + 250 = 700.
		indicatorMax = (Screen.width * (0.5f - indicatorSize) + barWidth / 2.0f);
		
		SwapScene scene = SwapScene.GetScene (transform);
		objectsData = scene.data [objectsDataString].data as ObjectsData;
		inputStack = scene.inputStack;
		backStack = BackStack.getBackStack ();
	}


	/// <summary>
	/// Drives fadeCamera.factor from 0 to 1 (or 1 to 0 when fadeIn is false) over fadeTime seconds,
	/// after waiting one frame, and ends on reaching the limit.
	/// </summary>
	protected IEnumerator fade(bool fadeIn = true) {
		float f = Time.time;
		float v;
		
		while (true) {
			yield return null;
			
			v = Mathf.Clamp ((Time.time - f) / fadeTime, 0f, 1f);
			if (!fadeIn) {
				v = Mathf.Clamp (1f - v, 0f, 1f);
			}

			fadeCamera.factor = v;
			
			if (fadeIn && v>=1f || !fadeIn && v<=0) {
				break;
			}
		}
	}

	protected void endPlayAnimation(bool reverse) {
		// The reverse branch only reopens the book when the last session completed the objective:
		// it snaps the animations, clicks the book button, and clears the flag.
		if (reverse) {
			if (completedObjective) {
				foreach (DragAnimation animation in bookCloseAnimations) {
					animation.expandFast (false, true);
				}
				foreach (DragAnimation animation in bookOpenAnimations) {
					animation.expandFast (true, true);
				}
				bookBar.SendMessage ("ButtonClicked", bookButton.gameObject);
				completedObjective = false;
			}
			return;
		}
		
		// Stops any running start or stop first, so two sessions never move the child at once.
		if (null != currentAnimation) {
			StopCoroutine (currentAnimation);
		}
		currentAnimation = start ();
		StartCoroutine (currentAnimation);
	}

	protected void startPlayAnimation(bool reverse) {
		if (!reverse) {
			return;
		}

		if (null != currentAnimation) {
			StopCoroutine (currentAnimation);
		}
		
		currentAnimation = stop ();
		StartCoroutine (currentAnimation);
	}

	/// <summary>
	/// Swaps scene objects and help modes: help slides work only while seated. Any open slides are
	/// closed at once.
	/// </summary>
	protected void setup(bool show) {
		foreach (GameObject gameObject in hideObjects) {
			gameObject.SetActive (!show);
		}
		foreach (GameObject gameObject in showObjects) {
			gameObject.SetActive (show);
		}
		
		helpAction.actived = !show;
		slides.actived = show;
		
		slides.stop ();
	}

	protected IEnumerator start() {
		completedObjective = false;
		showBars = false;
		playAnimation.locked = true;
		
		// Stable bonuses count once per session, so their set is renewed here.
		givenStableBonuses = new HashSet<ObjectViewerInfo>();

		yield return StartCoroutine (fade ());
		
		foreach (GameObject gameObject in objectsToPlay) {
			gameObject.SetActive (true);
		}
		
		foreach (Ciuccio ciuccio in ciucci) {
			ciuccio.delete ();
		}
		
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		
		// Waits three frames after reparenting before resetting the plate and water.
		yield return null;
		yield return null;
		yield return null;
		
		setupPlate (0);
		water.reset ();

		if (contractBarsAtStart) {
			foreach (BarDragInfo bar in bars) {
				bar.instantExpansion (false);
			}
		}
		
		setup (true);
		
		initialBar ();
		spoons = 0;
		spoonsGiven = 0;
		bonuses = 0;
		permanentBonuses = 0;
		showBars = true;
		
		if (null == dresses) {
			dresses = child.GetComponentInChildren <CharacterManageDresses> ();
		}
		// Subscribes before checking, so a feed-bonus dress already worn counts at once and one
		// put on later counts when it changes.
		dresses.changedDresses += updateDresses;
		updateDresses ();
		
		if (null == characterBase) {
			characterBase = child.GetComponentInChildren <CharacterBase> ();
		}

		// The state is copied, changed and assigned back; all feed flags start false.
		CharacterBase.State state = characterBase.state;
		state.highChair = true;
		state.highChairFeedReady = false;
		state.highChairFeedAccepted = false;
		state.highChairFeedRefused = false;
		state.highChairFeedWater = false;
		state.highChairFeedKeys = false;
		state.highChairFeedBall = false;
		characterBase.state = state;
		characterBase.setupAnimationNow (false);

		yield return StartCoroutine (fade (false));

		// On the first session only, marks the help as done, saves it through change, and opens
		// the slides; setup(true) has just enabled them.
		if (!objectsData.helpHighChairDone) {
			objectsData.helpHighChairDone = true;
			objectsData.change ();

			slides.ButtonClicked ();
		}
	}

	protected IEnumerator stop() {
		showBars = false;
		
		// Unsubscribes before fading, so a dress change during the exit adds no bonus.
		dresses.changedDresses -= updateDresses;
		
		yield return StartCoroutine (fade ());
		
		playAnimation.locked = false;
		
		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		
		if (null == characterBase) {
			characterBase = child.GetComponentInChildren <CharacterBase> ();
		}

		CharacterBase.State state = characterBase.state;
		state.highChair = false;
		state.highChairFeedReady = false;
		state.highChairFeedAccepted = false;
		state.highChairFeedRefused = false;
		characterBase.state = state;
		characterBase.goAwake (false, state);
		characterBase.setupAnimationNow (false);
		
		setup (false);
		
		dresses.locked = false;

		foreach (GameObject gameObject in objectsToPlay) {
			gameObject.SetActive (false);
		}
		
		yield return StartCoroutine (fade (false));
	}
	
	protected void OnDestroy() {
		if (null != dresses) {
			dresses.changedDresses -= updateDresses;
		}
	}

	/// <summary>
	/// Only the first worn dress with a feed bonus counts. After adding it, dresses stop reporting
	/// and are locked until stop unlocks them.
	/// </summary>
	protected void updateDresses() {
		foreach (CharacterDress dress in dresses.dresses) {
			ObjectViewerInfo info = dress.info;
			if (info==null) {
				continue;
			}
			
			if (! info.feedBonus) {
				continue;
			}
			
			addBonus (info);

			dresses.changedDresses -= updateDresses;
			dresses.locked = true;
			break;
		}
	}
	
	protected void OnGUI() {
		if (!showBars) {
			return;
		}
		
		// The bars are hidden while slides or an expanded viewer cover the screen.
		if (slides.showed) {
			return;
		}
		
		foreach (ObjectViewer o in viewers) {
			if (o.expanded) {
				return;
			}
		}

		int spoonsIndex = spoons;
		if (spoonsIndex<0) {
			spoonsIndex = 0;
		}
		if (spoonsIndex>=spoonsNumbers.Length) {
			spoonsIndex = spoonsNumbers.Length-1;
		}

		GUI.DrawTexture (barRect, bar);
		GUI.DrawTexture (barRect, spoonsNumbers[spoonsIndex]);

		// Draws miniSpoonRects.Length - spoonsGiven spoons. The check follows the draw, so the
		// first rect is drawn even when the count starts at zero.
		int count = miniSpoonRects.Length - spoonsGiven;
		foreach (Rect rect in miniSpoonRects) {
			GUI.DrawTexture (rect, spoonLife);
			if ((--count)<=0) {
				break;
			}
		}
		
		Rect r = barRect;
		r.x = Mathf.Lerp (r.x, indicatorMax, showedHungry);
		GUI.DrawTexture (r, indicator);
		// The overlay is drawn last so it sits above the bar, the spoons and the indicator.
		GUI.DrawTexture (barRect, overlay);
	}
	
	protected float generateRandomPointInCurve(EaserEase inCurve, EaserEase outCurve, float center, float halfSize) {
		// p lies in [0,2). Below 1, the in-curve eases from center-halfSize toward center by p.
		// Otherwise, the out-curve eases from center+halfSize toward center by 2-p, so either side
		// can be drawn.
		float p = (float)(r.NextDouble ()) * 2.0f;
		if (p<1.0f) {
			return Easer.Ease (inCurve, center-halfSize, center, p);
		} else {
			return Easer.Ease (outCurve, center+halfSize, center, 2-p);
		}
	}

	/// <summary>
	/// Returns false for an item already counted in its set, so the same item cannot add a bonus
	/// twice in a period.
	/// </summary>
	protected bool addGivenBonus(ObjectViewerInfo obj) {
		if (obj.stableFeedBonus) {
			if (givenStableBonuses.Contains (obj)) {
				return false;
			}
			
			givenStableBonuses.Add (obj);
		} else {
			if (givenBonuses.Contains (obj)) {
				return false;
			}

			givenBonuses.Add (obj);
		}

		return true;
	}
	
	public bool addBonus(ObjectViewerInfo obj) {
		if (!addGivenBonus (obj)) {
			return false;
		}

		float bonus = generateRandomPointInCurve (bonusCurveIn, bonusCurveOut, obj.feedCenter, obj.feedHalfSize);
		// Only items both stable and permanent go to permanentBonuses; hunger is capped at 100
		// either way.
		if (obj.stableFeedBonus && obj.permanentFeedBonus) {
			permanentBonuses += bonus;
		} else {
			bonuses += bonus;
		}
		hungry += bonus;
		if (hungry>100) {
			hungry = 100;
		}

		return true;
	}
	
	public float getBar() {
		return hungry;
	}
	
	public bool tryToEat() {
		float eat = generateRandomPointInCurve (eatCurveIn, eatCurveOut, eatCenter, eatHalfSize);
		// Success is tested on hunger before the bite: at hunger 60, a spoon is accepted 60% of
		// the time.
		bool got = (r.NextDouble () < hungry / 100.0f);
		// The permanent part is taken out before flooring at 0 and added back. Hunger 60, eat 20,
		// permanent 10 gives 30 then 40, while hunger 15 gives 0 then 10.
		hungry -= (eat + permanentBonuses);
		if (hungry<0) {
			hungry = 0;
		}
		hungry += permanentBonuses;
		if (got) {
			spoons++;
		}
			
		spoonsGiven++;
		bonuses = 0;
		
		givenBonuses.Clear ();
		
		// The session ends when every mini spoon has been used or spoons reach the last number
		// texture. Only the latter completes the objective.
		if (spoonsGiven==relativeXsForMiniSpoons.Length || spoons>=spoonsNumbers.Length-1) {
			if (spoons>=spoonsNumbers.Length-1) {
				completedObjective = true;
				objective.tryDone ();
			}
			StartCoroutine (goBack ());
		}

		return got;
	}
	
	public void initialBar() {
		hungry = generateRandomPointInCurve(initialHungryCurveIn, initialHungryCurveOut, initialHungryCenter, initialHungryHalfSize);
	}
	
	protected IEnumerator goBack() {
		// Inputs are disabled before the delay so no more spoons are tried while waiting to leave.
		inputStack.disableInputs ((List<InputObject>) null, true);
		yield return new WaitForSeconds (goBackDelay);
		
		backStack.goBack (playAnimation);
	}
}
