using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Sonaglio : MonoBehaviour, IBackStack {
	public Transform shakeMin;
	public Transform shakeMax;
	public Transform shakeNeutral;
	public Transform sonaglio;
	public float minimumStopCrying = 3;
	public float maximumStopCrying = 30;
	public float maximumTime = 10;
	public float minimumMagnitude = 0.3f;
	public float magnitudeMultiplierOnIOS = 1;
	public float smoothPower = 0.5f;
	public CharacterBase characterBase;
	public Objective objective;

	protected bool inShake = false;
	protected BackStack backStack;
	protected bool inShakeAction = false;
	[HideInInspector]
	public bool firstShake = false;
	protected bool inBack = false;

	protected void syncMatch(bool match) {
		if(!match)
			stop();
	}

	protected void Start () {
		if (characterBase == null)
			characterBase = SwapScene.GetScene(null).GetComponentInChildren<CharacterBase>();
		backStack = BackStack.getBackStack();
	}

	protected void setupPosition(float f) {
		if (f == 0) {
			sonaglio.localPosition = shakeNeutral.localPosition;
			sonaglio.localRotation = shakeNeutral.localRotation;
		} else if (f < 0f) {
			sonaglio.localPosition = Vector3.Lerp(shakeNeutral.localPosition, shakeMin.localPosition, -f);
			sonaglio.localRotation = Quaternion.Slerp(shakeNeutral.localRotation, shakeMin.localRotation, -f);
		} else {
			sonaglio.localPosition = Vector3.Lerp(shakeNeutral.localPosition, shakeMax.localPosition, f);
			sonaglio.localRotation = Quaternion.Slerp(shakeNeutral.localRotation, shakeMax.localRotation, f);
		}
	}

	private void changeState(bool begin) {
		var state = characterBase.state;
		if (state.rattling != begin) {
			state.rattling = begin;
			characterBase.state = state;
		}
	}

	protected IEnumerator shake() {
		float time = Time.time;
		if (!inShake) {
			if (firstShake) {
				if (this.characterBase.state.crying && !characterBase.state.sleeping && objective != null && objective.current)
					objective.done = true;
				characterBase.stopCry(minimumStopCrying, maximumStopCrying, () => changeState(true));
				firstShake = false;
			}
			inShake = true;
		}
		for (;;) {
			float t = ((Time.time - time)/(GetComponent<AudioSource>().clip.length/4f)) % 4; 
			if (t < 1f)
				setupPosition(t);
			else if (t < 3f)
				setupPosition(2-t);
			else
				setupPosition(t-4);
			yield return null;
		}
	}

	public void start() {
		enabled = true;
		firstShake = true;
		inShake = false;

		StopAllCoroutines();
		StartCoroutine(play());
	}

	public void stop() {
		StopAllCoroutines();

		changeState(false);
		characterBase.canStartCry();
		sonaglio.gameObject.SetActive(false);
		enabled = false;
		if(!inBack)
			backStack.removeElement(this);
		inShakeAction = false;
	}

	protected IEnumerator play() {
		Vector3 acceleration = Input.acceleration;
		float time = Time.time;
		float oldA = 0;
		setupPosition(0);
		sonaglio.gameObject.SetActive(true);
		if(!inShakeAction)
			backStack.addToStack(this);

		do {
			float smooth = Mathf.Pow(1f - smoothPower, Time.deltaTime);

			yield return null;

			var multiplier = 1f;
			#if UNITY_IPHONE
			multiplier *= magnitudeMultiplierOnIOS;
			#endif

			Vector3 newAcceleration = acceleration;
			acceleration = Input.acceleration;
			Vector3 deltaAcceleration = newAcceleration - acceleration;

			float n = Mathf.Abs(deltaAcceleration.magnitude * smooth * multiplier + oldA * (1f-smooth));
			oldA = n;
			
			if (n >= minimumMagnitude) {
				if (!GetComponent<AudioSource>().isPlaying) {
					GetComponent<AudioSource>().Play();
					if (!inShake)
						StartCoroutine("shake");
				}
			} else if (!GetComponent<AudioSource>().isPlaying) {
				setupPosition(0);
				if (inShake) {
					StopCoroutine("shake");
					inShake = false;
				}
			}
		} while (Time.time - time < maximumTime);
		GetComponent<AudioSource>().Stop();
		enabled = false;

		StopAllCoroutines();
		stop();
		sonaglio.gameObject.SetActive(false);

	}

	bool IBackStack.back() {
		inBack = true;
		backStack.skipNextElement = true;
		stop();
		inBack = false;
		return true;
	}
}
