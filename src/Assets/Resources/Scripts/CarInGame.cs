/*
 * Moves a rigidbody car from two pad values read through carAction, and tracks coins and hits.
 * Each Update calls advance unless a collision is counted, the car or carAction is paused, or
 * carAction is missing. advance turns the vertical pad into a force along the car and the
 * horizontal pad into a front-wheel angle and a yaw torque, and it also drives the engine sound.
 * Trigger entries with an active Coin raise coins, whose setter pushes the total into monitor.
 * Solid collisions faster than minHitSpeed play hitSound and start carAction's hit animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

[RequireComponent(typeof(BoxCollider))]
public class CarInGame : MonoBehaviour
{
	public GameObject destroyIt;

	public Transform babyPosition, cameraPosition;

	public AudioSource coinSound, hitSound, carSound;

	public float minVolume;
	public EaserEase pitchCurve, volumeCurve;

	public Transform[] wheels, anteriorWheelsRotation;
	public Transform forwardReference, wheelReference, wheelCenter, wheelRadiusRef;
	public Transform carRadiusRef;

	public Rigidbody rigidBody;
	public WheelCollider[] frontWheels, backWheels;

	public Transform centerOfMass;

	[HideInInspector]
	public TextMonitor monitor;
	[HideInInspector]
	public bool paused;
	[HideInInspector]
	public CarAction carAction;

	public float maxVolume = 1, minPitch = 0.9f, maxPitch = 1.1f;

	public float displacementError = 0.1f;
	public float maxForce = 1;
	public float maxSpeed = 1;

	public float maxAngle = 30;

	public float wheelRadiusMultiplier = 1;
	public float carRadiusMultiplier = 1;

	public float minHitSpeed = 1f;
	public int collisionLayer = 14;

	public float angularSpeedMultiplier = 0.01f;
	public float angularDrag = 10, drag = 10;

	public RotableRect flatCollider {
		get;
		protected set;
	}
	public BoxCollider collider {
		get;
		protected set;
	}

	protected int collisions = 0;
	protected bool inHit;
	protected float wheelRadius;

	protected float carRadius;

	protected int _coins;
	public int coins {
		get {
			return _coins;
		}
		protected set {
			// Negative totals clamp to 0. The setter always writes monitor.extraPoints, so monitor
			// must be assigned before reset or any coin pickup.
			if (value < 0) {
				_coins = 0;
			} else {
				_coins = value; 
			}

			monitor.extraPoints = _coins;
		}
	}

	protected Vector3 speed;

	protected Collider lastHit;

	public bool ended {
		get {
			return false;
		}
	}

	protected Vector3 oldPosition;
	protected HashSet<Collider> lastHits = new HashSet<Collider>();

	protected Vector2 targetController {
		get {
			if (carAction == null) {
				return Vector2.zero;
			} else {
				// Maps each pad value from 0..1 to -1..1 around its 0.5 rest point: x (throttle)
				// comes from verticalPad and y (steering) from horizontalPad, so a pad at 0.75
				// gives 0.5.
				return new Vector2((carAction.verticalPad.value - 0.5f) * 2, (carAction.horizontalPad.value - 0.5f) * 2);
			}
		}
	}

	protected void Awake() {
		collider = GetComponentInChildren<BoxCollider>();

		rigidBody.angularDrag = angularDrag;
		rigidBody.drag = drag;
	}

	protected void OnEnable() {
		// If the car was disabled while marked inHit, its collision count is undone here so Update
		// is not blocked after re-enabling.
		if (inHit) {
			collisions--;
			inHit = false;
		}

		paused = false;
		flatCollider = Utilities.Utilities.flat(collider);

		speed = Vector3.zero;

		wheelRadius = Vector3.Distance(wheelRadiusRef.position, wheelCenter.position) * wheelRadiusMultiplier;
		carRadius = Vector3.Distance(forwardReference.position, carRadiusRef.position) * carRadiusMultiplier;

		lastHit = null;
		lastHits = new HashSet<Collider>();
	}

	protected void slides(bool currently) {
		paused = currently;

		if (carAction) {
			carAction.slides(currently);
		}
	}

	public void reset() {
		coins = 0;
	}

	protected void Update() {
		
		// Any counted collision or pending hit stops driving for this frame; advance is not
		// called, so no force is added.
		if (collisions > 0 || inHit) {
			return;
		}

		if (paused) {
			return;
		}

		if (carAction == null || carAction.paused) {
			return;
		}

		advance(false);
	}

	protected bool tryCoin(Collider collider) {
		Coin coin = collider.GetComponentInChildren<Coin>();

		if (coin == null) {
			return false;
		}

		if (coin.isActiveAndEnabled) {
			return true;
		}
		
		return false;
	}

	protected void OnTriggerEnter(Collider collider) {
		Debug.Log ("Trigger: " + collider);
		if (!collider.enabled || !collider.gameObject.activeSelf) {
			return;
		}

		Debug.Log ("1");

		if (tryCoin(collider)) {
			if (coinSound != null) {
				coinSound.Play();
			}

			coins ++;
			carAction.getCoin();
		} else {
			Debug.Log ("collision");
		}
	}

	protected void OnCollisionEnter(Collision collision) {
		// Squared magnitudes are compared to avoid a square root; with minHitSpeed 1, a relative
		// velocity of length 0.8 plays no sound and starts no animation.
		if (carAction != null && carAction.inited && collision.relativeVelocity.sqrMagnitude >= minHitSpeed * minHitSpeed) {
			if (hitSound != null) {
				hitSound.Play();
			}

			carAction.setupHitAnimation();
		}
	}

	protected void OnTriggerExit(Collider collider) {
      
		if (!collider.enabled || !collider.gameObject.activeSelf) {
			return;
		}

		lastHits.Remove(collider);

		Debug.Log ("exit");

		if (tryCoin(collider)) {
			return;
		}
	}

	protected bool testColliders(BoxCollider a, BoxCollider b) {
		if (a == b) {
			return false;
		}

		return Utilities.Utilities.intersectingRects(Utilities.Utilities.flat(a), Utilities.Utilities.flat(b));
	}

	protected IEnumerator hit(Collider collider) {
		Debug.Log("hit");

		if (speed.sqrMagnitude >= minHitSpeed * minHitSpeed) {
			if (hitSound != null) {
				hitSound.Play ();
			}

			carAction.setupHitAnimation();
		}

		inHit = true;

		lastHit = collider;
		lastHits.Add(collider);

		inHit = false;

		yield return null;
	}

	protected void interpolatePosition(Collider objectCollider) {
		while (testColliders(collider, (BoxCollider) objectCollider)) {
			forwardReference.position = oldPosition;
		}
	}

	protected void advance(bool hit = false) {
		if (carAction == null) {
			return;
		}

		if (carAction.paused || paused || !carAction.inited) {

			// While paused or before carAction is initialized, no drive force or torque is applied
			// and the engine is muted.
			rigidBody.AddForce(Vector3.zero); 
			rigidBody.AddTorque(0f, 0f, 0f);
			if (carSound != null) {
				carSound.volume = 0f;
			}

			return;
		}

		rigidBody.centerOfMass = rigidBody.transform.InverseTransformPoint(centerOfMass.position);

		// With maxAngle 30 and steering 0.5, the front wheels turn 15 degrees about their local y
		// axis.
		float angle = maxAngle * targetController.y;

		foreach (Transform t in anteriorWheelsRotation) {
			t.localRotation = Quaternion.Euler(new Vector3 (0, angle, 0));
		}

		{
			Vector3 force = maxForce * targetController.x * forwardReference.forward.normalized;
			// The drive force is projected onto the wheel direction; with 30 degrees between them,
			// a force of 10 leaves about 8.66. speed is that per-frame amount, capped at maxSpeed.
			Vector3 wheelForce = Vector3.Dot(force, wheelReference.forward.normalized) * wheelReference.forward.normalized;
			speed = Vector3.ClampMagnitude(wheelForce * Time.deltaTime, maxSpeed);

			Vector3 forwardSpeed = Vector3.Dot(speed, forwardReference.forward.normalized) * forwardReference.forward.normalized;

			oldPosition = forwardReference.position;

			// Only the part of the wheel force along the car's forward axis pushes the body; the
			// remainder, lateralForce, becomes yaw torque below.
			Vector3 forwardForce = Vector3.Dot(wheelForce, forwardReference.forward.normalized) * forwardReference.forward.normalized;
			rigidBody.AddForce(forwardForce);

			if (carSound != null) {
				// force has length maxForce times the throttle, so r equals the throttle squared:
				// a throttle of 0.5 gives r 0.25 on both easing curves.
				float r = force.sqrMagnitude / (maxForce * maxForce);
				carSound.pitch = Easer.Ease(pitchCurve, minPitch, maxPitch, r);
				carSound.volume = Easer.Ease(volumeCurve, minVolume, maxVolume, r);
			}

			Vector3 lateralForce = wheelForce - forwardForce;
			// The torque sign combines the throttle and steering signs, so reversing turns the car
			// the opposite way for the same steering.
			rigidBody.AddTorque(0f, lateralForce.magnitude * angularSpeedMultiplier * Mathf.Sign(targetController.x) * Mathf.Sign(angle), 0f);

			foreach (Transform wheel in wheels) {
				wheel.Rotate(forwardSpeed.magnitude * Time.deltaTime / wheelRadius * 2 * Mathf.PI, 0, 0);
			}
		}
	}
}
