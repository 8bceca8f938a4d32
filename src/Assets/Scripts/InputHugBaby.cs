/*
 * Turns device tilt into a tilt of rotateCamera and device shaking into a calming meter. Each
 * frame, Update smooths the negated accelerometer reading and its rate of change.
 * setupAcceleration then rotates the camera from the pose saved at enable and fills the meter
 * while that rate stays at or above stopTolerance. When the meter nears full, HugBaby.stopCrying
 * runs once per enable.
 */
using UnityEngine;
using System.Collections;

public class InputHugBaby : MonoBehaviour {

	public Transform rotateCamera;

	public ObjectiveHug[] objectives;

	public Vector3 baseVector = Vector3.right;
	public Vector3 secondaryVector = Vector3.forward;
	
	public float maximumRotation = 30f;
	public float secondaryMaximumRotation = 10f;
	
	public float power = 0.5f;
	public float smoothPower = 0.5f;
	public float secondaryPower = 0.2f;

	public float secondarySmoothPower = 0.2f;

	public float smoothPowerForStop = 0.1f;

	public float stopTolerance = 0.1f;
	public float stopSeconds = 4f;
	public bool stop = true;

	public float energy;
	public float cryReductionPerSecond = 0.1f;
	public float cryStepPerSecond = 0.1f;
	protected bool crying;

	public float minimumReductionToStop = 0.1f;

	protected Vector3 direction;
	protected Vector3 secondaryDirection;

	protected Quaternion baseCameraRotation;

	// momentanea azione di stop
	protected bool inStop;

	public bool doubleEnable = true;
	public bool canStop = true;

	/// <summary>
	/// With doubleEnable set, the first enable is swallowed by switching the component back off.
	/// Each later enable resets the meter, smoothing and energy, saves the base camera pose, and
	/// fixes both rotation axes in world space from the current camera orientation.
	/// </summary>
	protected void OnEnable() {

		if (doubleEnable) {

			doubleEnable = false;
			enabled = false;

			return;
		}

		StopAllCoroutines();

		inStop = false;
		reduction = 0f;

		crying = true;

		currentSmooth = Vector3.zero;
		lastAcceleration = null;

		baseCameraRotation = rotateCamera.localRotation;

		energy = 0f;

		direction = rotateCamera.TransformDirection(baseVector);
		secondaryDirection = rotateCamera.TransformDirection(secondaryVector);

		Sequence sequence = SwapScene.GetScene().GetComponentInChildren<Sequence>();
		inTutorial = sequence.tutorial;
	}

	protected bool inTutorial;

	protected void OnDisable() {

		StopAllCoroutines();
	}

	/// <summary>
	/// The setter starts from identity local rotation and applies the quaternion as a rotation
	/// about its axis taken in world space.
	/// </summary>
	public Quaternion rotation {
		get {

			return rotateCamera.localRotation;
		}
		set {

			float angle = 0f;
			Vector3 axis = new Vector3();

			value.ToAngleAxis(out angle, out axis);
			
			rotateCamera.localRotation = Quaternion.identity;
			rotateCamera.RotateAround(rotateCamera.position, axis, angle);
		}
	}

	/// <summary>
	/// Example: with power 0.5, an x of 0.1 in the normalized reading gives 18 degrees, inside the
	/// 30-degree limit. The rotation angle is then scaled by energy, so the tilt grows in after
	/// enable.
	/// </summary>
	protected void setupAcceleration(Vector3 a, Vector3 aForStop) {

		Vector2 acceleration = a.normalized;

		float x = Mathf.Clamp(acceleration.x * 360f * power, -maximumRotation, maximumRotation);
		float y = Mathf.Clamp(acceleration.y * 360f * secondaryPower, -secondaryMaximumRotation, secondaryMaximumRotation);

		// trasmetto la rotazione all'oggetto

		Vector3 directionVector = (x * secondaryDirection) + (y * direction);

		rotateCamera.localRotation = baseCameraRotation;

		rotateCamera.RotateAround(rotateCamera.position, directionVector.normalized, directionVector.magnitude * energy);

		// test di stop
		
		bool paused = Mathf.Abs(aForStop.magnitude) >= stopTolerance;

		if (hugBaby == null) {
			hugBaby = GetComponent<HugBaby>();
		}

		if (paused) {

			foreach(ObjectiveHug o in objectives) {

				o.addTime(Time.deltaTime);
			}
		}

		if (paused && canStopCrying) {
			
			reduction += cryStepPerSecond * Time.deltaTime;
			
		} else {

			reduction -= cryReductionPerSecond * Time.deltaTime;
		}

		// With cryStepPerSecond 0.1 and minimumReductionToStop 0.1, about nine seconds of
		// continuous motion from zero reach the 0.9 threshold; time without motion drains the
		// meter.
		reduction = Mathf.Clamp(reduction, 0f, 1f);

		if (reduction >= (1f - minimumReductionToStop) && canStopCrying && crying) {

			hugBaby.stopCrying();
			crying = false;

		}
	}

	/// <summary>
	/// Waits stopSeconds, then asks HugBaby to end the hug through stopMotion, which can still
	/// decline.
	/// </summary>
	protected IEnumerator stopCoroutine() {
		
		yield return new WaitForSeconds(stopSeconds);

		if (hugBaby == null) {
			
			hugBaby = GetComponent<HugBaby>();
		}

		hugBaby.stopMotion();
	}
	
	protected Vector3 current = Vector3.zero;
	protected Vector3 currentSmooth = Vector3.zero;
	protected Vector3 destination = Vector3.zero;

	public float energyTime = 1f;


	public bool canStopCrying = true;
	
	protected Vector3? lastAcceleration;

	protected float reduction = 1f;

	protected HugBaby hugBaby;

	protected void Update() {

		destination = -Input.acceleration;

		// Frame-rate independent smoothing: with smoothPower 0.5, half of the old value remains
		// after one second, whatever the frame time.
		float exponential = Mathf.Pow(1f - smoothPower, Time.deltaTime);
		float secondaryExponential = Mathf.Pow(1f - smoothPowerForStop, Time.deltaTime);

		// grow and smooth
		current = (current * exponential) + destination * (1f - exponential);
		
		if (lastAcceleration != null) {

			// Rate of change of the reading per second; it is zero on the first frame after enable
			// because lastAcceleration is cleared there.
			Vector3 secondVector = (((Vector3)lastAcceleration) - destination) / Time.deltaTime;
			currentSmooth = (currentSmooth * secondaryExponential) + secondVector * (1f - secondaryExponential);

		} else {

			currentSmooth = Vector3.zero;
		}
		
		lastAcceleration = destination;

		// With energyTime 1, energy ramps from 0 to 1 over one second after enable.
		energy += energyTime * Time.deltaTime;
		energy = Mathf.Clamp(energy, 0f, 1f);

		setupAcceleration(current, currentSmooth);
	}
}
