/*
 * Rocking chair minigame. setup instantiates a chair prefab and keeps it hidden. A forward end of
 * playAnimation runs start: fade out, seat the baby in the chair, swap objects and inputs, launch
 * anim, fade back in. anim rocks the chair from the accelerometer and shows coins one by one.
 * After the last coin it completes the objective and calls goBackLater after endAfter seconds. A
 * reverse start of playAnimation runs stop, which undoes everything and destroys the chair.
 */
using UnityEngine;
using System.Collections;

using System.Linq;

public class RockingChairAction : MonoBehaviour {

	public FullscreenFade fadeCamera;

	public Transform targetPosition;

	/// <summary>
	/// Overwritten in start with the baby's current parent, so stop can return the baby there.
	/// </summary>
	public Transform backTarget;

	public BarDragInfo[] bars;

	public PlayAnimation playAnimation;

	public Transform child;

	public InputObject[] inputs;
	
	public GameObject[] hideObjects;
	public GameObject[] showObjects;
	
	public PushableGUI[] pushableGUIs;

	public float fadeTime = 1f;

	/// <summary>
	/// The first coin's wait begins coinsStartTime seconds into anim. Each coin waits a random time
	/// between the wait bounds, then stays up for a random time between the duration bounds.
	/// </summary>
	public float coinsStartTime = 5f;
	public float coinsWaitTimeMin = 1f;
	public float coinsWaitTimeMax = 3f;
	public float coinsDurationTimeMin = 3f;
	public float coinsDurationTimeMax = 7f;

	public float endAfter = 5f;

	/// <summary>
	/// Tuning for the rocking simulation in anim. Speed is in normalized animation position per
	/// second.
	/// </summary>
	public float accelerationMultiplier = 1f;
	public float accelerationLimit = 0.1f;
	public float globalAccelerationLimit = 1f;
	public float friction = 0.15f;
	public float globalSpeedLimit = 0.3f;
	public float proportionalConstant = 1f;
	public float smoothPower = 0.3f;

	public Objective objective;

	public TextMonitor coinMonitor;
	public AudioSource coinSound;

	public int coinNumber = 10;

	protected BackStack backStack;
	protected InputStack inputStack;
	protected CharacterBase characterBase;

	protected RockingChairInGame currentRockingChair;
	/// <summary>
	/// The running start or stop sequence, kept so a new one can stop it first.
	/// </summary>
	protected System.Collections.IEnumerator currentAnimation;

	// set dynamically
	public Ciuccio[] ciucci;
	protected GameObject rockingChairBase;
	protected Animation rockingAnimation;
	protected AnimationState animationState;
	/// <summary>
	/// Normalized rocking pose in [0,1]; 0.5 is the rest position that anim pulls toward.
	/// </summary>
	protected float position;

	protected bool withCoins;

	protected System.Random r = new System.Random();

	protected float currentAccelerometer() {
		return -Input.acceleration.x;
	}
	
	protected void Start() {
		backStack = BackStack.getBackStack();
		SwapScene swapScene = SwapScene.GetScene(transform);
		inputStack = swapScene.inputStack;
	}

	/// <summary>
	/// The chair stays inactive until start activates it.
	/// </summary>
	public void setup(GameObject rockingChair) {
		rockingChairBase = Object.Instantiate(rockingChair);
		currentRockingChair = rockingChairBase.GetComponentInChildren<RockingChairInGame>();
		rockingChairBase.SetActive(false);
	}
	
	/// <summary>
	/// A forward finish starts the enter sequence; a reverse finish is ignored.
	/// </summary>
	protected void endPlayAnimation(bool reverse) {
		if (reverse) {
			return;
		}

		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}
		currentAnimation = start();
		StartCoroutine(currentAnimation);
	}
	
	protected void startPlayAnimation(bool reverse) {
		StopCoroutine("animate");
		
		// Only a reverse start begins the exit sequence, replacing any running enter sequence.
		if (!reverse) {
			return;
		}
		
		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}
		currentAnimation = stop();
		StartCoroutine(currentAnimation);
	}
	
	/// <summary>
	/// Drives fadeCamera.factor from 0 to 1 over fadeTime, or from 1 to 0 when fadeIn is false. The
	/// first step runs one frame after the call.
	/// </summary>
	protected IEnumerator fade(bool fadeIn = true) {
		float time = Time.time;
		while (true) {
			yield return null;
			
			float t = Mathf.Clamp((Time.time - time) / fadeTime, 0, 1);
			if (!fadeIn) {
				t = Mathf.Clamp(1 - t, 0, 1);
			}
			fadeCamera.factor = t;
			
			if ((t >= 1 && fadeIn) || (t <= 0 && !fadeIn)) {
				break;
			}
		}
	}

	protected struct Coin {
		public RockingChairCoin coin;
		public float time;
		public float duration;
	}

	/// <summary>
	/// Yields one Coin per chair coin in random order. The random fractions are mapped into the
	/// bounds; for example, 0.5 with a 1–3 second wait range gives 2 seconds.
	/// </summary>
	protected IEnumerator coins() {
		RockingChairCoin[] shuffledCoins = currentRockingChair.coins.OrderBy(x => r.Next()).ToArray();
		float[] shuffledTimes = shuffledCoins.Select(x => (float)r.NextDouble()).ToArray();
		float[] shuffledDurations = shuffledCoins.Select(x => (float)r.NextDouble()).ToArray();

		for (int i = 0; i < shuffledCoins.Length; i++) {
			Coin c = new Coin();
			c.coin = shuffledCoins[i];
			c.time = Mathf.Lerp(coinsWaitTimeMin, coinsWaitTimeMax, shuffledTimes[i]);
			c.duration = Mathf.Lerp(coinsDurationTimeMin, coinsDurationTimeMax, shuffledDurations[i]);
			yield return c;
		}
	}

	/// <summary>
	/// Example: show sets nextShowCount 2 and nextShowTime 0. For selfSufficient GUIs, the fade-out
	/// triggered here and the fade-in when show is false consume those two counts, so both are
	/// instant.
	/// </summary>
	protected void setup(bool show) {
		foreach (GameObject go in hideObjects) {
			go.SetActive(!show);
		}
		foreach (GameObject go in showObjects) {
			go.SetActive(show);
		}
		changeState(show);
		foreach (PushableGUI pushableGUI in pushableGUIs) {
			if (show) {
				pushableGUI.nextShowTime = 0;
				pushableGUI.nextShowCount = 2;
			}
			pushableGUI.enabled = !show;
		}
	}

	protected void changeState(bool show) {
		if (characterBase == null) {
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}

		CharacterBase.State state = characterBase.state;
		state.rocking = show;
		state.rocker = currentRockingChair.rocker;
		characterBase.state = state;
		characterBase.setupAnimationNow();
	}

	/// <summary>
	/// The clip runs at speed 0, so the pose comes only from sampling at position.
	/// </summary>
	protected void setupPosition(float p) {
		position = p;
		animationState.normalizedTime = p;
		rockingAnimation.Sample();
	}

	/// <summary>
	/// Everything after the first fade happens while the screen is covered. The chair is parented
	/// to targetPosition with an identity transform, and the baby is parented to the chair's
	/// babyPosition.
	/// </summary>
	protected IEnumerator start() {
		StopCoroutine("goBackLater");
		backTarget = child.parent;
		yield return StartCoroutine(fade());
		rockingChairBase.SetActive(true);
		foreach (Ciuccio ciuccio in ciucci) {
			ciuccio.delete();
		}
		Transform transf = currentRockingChair.transform;
		transf.parent = targetPosition;
		transf.localPosition = Vector3.zero;
		transf.localRotation = Quaternion.identity;
		transf.localScale = Vector3.one;
		child.parent = currentRockingChair.babyPosition;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		setup(true);
		inputStack.disableInputs(inputs, true);
		inputStack.rescan(false);
		foreach (BarDragInfo bar in bars) {
			bar.instantExpansion(false);
		}
		
		rockingAnimation = currentRockingChair.rockingAnimation;
		// Queued and frozen at speed 0, then posed at the midpoint.
		animationState = rockingAnimation.PlayQueued(rockingAnimation.clip.name, QueueMode.CompleteOthers);
		animationState.speed = 0;
		setupPosition(0.5f);

		// Once the objective is done, a replay still runs the coin timeline but shows and scores
		// no coins.
		withCoins = !objective.done;
		if (withCoins) {
			coinMonitor.extraPoints = 0;
			coinMonitor.alternativeTotal = currentRockingChair.coins.Length;
			coinMonitor.alternativeMode = true;
			coinMonitor.refreshFast();
		}

		// anim is started by name so stop can end it by name.
		StopCoroutine("anim");
		StartCoroutine("anim");
		yield return StartCoroutine(fade(false));
	}

	/// <summary>
	/// Fades out, returns the baby to backTarget and wakes it with rocking cleared, restores inputs
	/// and objects, settles the coin monitor, destroys the chair, then fades back in.
	/// </summary>
	protected IEnumerator stop() {
		yield return StartCoroutine(fade());
		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		if (characterBase == null) {
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}

		CharacterBase.State state = characterBase.state;
		state.rocking = false;
		characterBase.goAwake(false, state);
		characterBase.setupAnimationNow();
		inputStack.enableInputs();
		inputStack.rescan(false);
		setup(false);

		// coins
		if (withCoins) {
			coinMonitor.alternativeMode = false;
			// The monitor is finalized only if the objective was completed.
			if (objective.done) {
				coinMonitor.finalize();
			}
			coinMonitor.extraPoints = 0;
			coinMonitor.refreshFast();
			withCoins = false;
		}

		if (rockingChairBase != null) {
			Object.Destroy(rockingChairBase);
		}
		StopCoroutine("anim");
		yield return StartCoroutine(fade(false));
	}

	/// <summary>
	/// Scheduled once by anim, endAfter seconds after the coins run out.
	/// </summary>
	protected void goBackLater() {
		backStack.goBack(playAnimation);
	}

	/// <summary>
	/// Each frame clamps the scaled tilt to ±accelerationLimit and smooths it, keeping smoothPower
	/// of the old value. It adds a spring pull toward 0.5, clamps the result, and integrates speed
	/// within ±globalSpeedLimit. Finally it damps the offset from centre by (1-friction)^deltaTime.
	/// Example: at position 0.7 with constant 1 and no tilt, a is -0.2, pulling back toward the
	/// middle.
	/// </summary>
	protected IEnumerator anim() {
		float time = Time.time;

		System.Collections.IEnumerator coinsEnumerator = coins();
		bool hasOtherCoins = coinsEnumerator.MoveNext();
		Coin currentCoin = new Coin();
		if (hasOtherCoins) {
			currentCoin = (Coin) coinsEnumerator.Current;
		}
		// Start of the current coin's wait, in seconds since anim began.
		float currentTime = coinsStartTime;

		float v = 0f;
		float acc = 0f;
		bool leaving = false;

		while (true) {
			float newAcc = Mathf.Clamp(currentAccelerometer() * accelerationMultiplier, -accelerationLimit, accelerationLimit);
			acc = acc * smoothPower + newAcc * (1 - smoothPower);
			float a = Mathf.Clamp(- (position - 0.5f) * proportionalConstant + acc, -globalAccelerationLimit, globalAccelerationLimit);
			v = Mathf.Clamp(v + a * Time.deltaTime, -globalSpeedLimit, globalSpeedLimit);
			// Example: friction 0.15 at 60 fps gives a per-frame factor of about 0.9973, which
			// compounds to 0.85 over one second.
			float f = Mathf.Pow(1 - friction, Time.deltaTime);
			float p = Mathf.Clamp01((position - 0.5f + v * Time.deltaTime) * f + 0.5f);
			// Velocity is zeroed at either end of the range.
			if (p == 0 || p == 1) {
				v = 0;
			}

			setupPosition(p);

			// Example: with currentTime 5, wait 2 and duration 4, the coin is live from 7 s to 11
			// s. The next wait starts at 11 s even if the coin was picked earlier.
			if (hasOtherCoins && currentTime + currentCoin.time <= Time.time - time) {
				bool deactivate = currentTime + currentCoin.time + currentCoin.duration <= Time.time - time;
				// With the default coinPosition 0.9, a front coin is picked at position ≥ 0.9 and
				// a back coin at ≤ 0.1.
				bool pick = (currentCoin.coin.front && position >= currentCoin.coin.coinPosition) || (!currentCoin.coin.front && position <= (1 - currentCoin.coin.coinPosition));
				if (withCoins) {
					currentCoin.coin.gameObject.SetActive(!deactivate && !pick);
				}
				if (withCoins) {
					if (pick) {
						coinMonitor.extraPoints++;
						coinSound.Play();
					}
				}

				if (deactivate || pick) {
					currentTime += currentCoin.time + currentCoin.duration;
					hasOtherCoins = coinsEnumerator.MoveNext();
					if (hasOtherCoins) {
						currentCoin = (Coin) coinsEnumerator.Current;
					}
				}
			}

			// With a chair that has no coins, this holds from the first frame. From then on the
			// objective is set done every frame.
			if (!hasOtherCoins && objective != null) {
				objective.done = true;
			}
			// leaving ensures goBackLater is scheduled only once.
			if (!hasOtherCoins && !leaving) {
				leaving = true;
				Invoke("goBackLater", endAfter);
			}

			yield return null;
		}
	}
}
