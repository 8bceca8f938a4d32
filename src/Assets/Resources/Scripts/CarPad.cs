/*
 * Turns a one-finger swipe into a pad value by scrubbing a stopped animation clip. Start samples
 * the clip at 0 and 0.5 to measure how far the drag collider moves on screen and how far center
 * turns. During a swipe, the screen offset from the 0.5 rest point is mapped through asin to a
 * clip position, which sets both the pose and value. A swipe belongs to the finger whose start
 * point area accepts; on release or cancel, returnBack eases the pad back to 0.5.
 */
using System.Collections;
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class CarPad : MonoBehaviour, DragGesture.IDragGesture
{
	public Camera viewCamera;
	public Collider dragCollider;
	public Transform center;
	public Animation animationPad;
	public Orientation orientation;
	public bool invertAxis, invertOutput;
	public bool returnBackInEditor;
	public DropArea area;

	protected float inverseAngle;
	protected Vector3 basePoint;
	protected AnimationState animationState;
	protected float scaleFactor;

	protected Vector3 startingPoint;

	public enum Orientation
	{
		Vertical,
		Horizontal
	}

	public float value {
		get;
		protected set;
	}

	public bool canSwipe {
		get;
		set;
	}

	public bool blockSwipe {
		get;
		set;
	}

	public float returnParamPerSecond = 2;

	protected float currentPosition = .5f;

	protected bool started;

	protected void setupPosition(float p) {
		currentPosition = p;

		animationState.normalizedTime = p;
		animationPad.Sample();
		value = invertOutput ? -p : p;
	}

	protected void setupPosition(Vector2 delta) {
		float v = orientation == Orientation.Horizontal ? delta.x : delta.y;
		// Clamping keeps asin defined. For example, a 60 degree swing over 100 px gives
		// scaleFactor 0.00866; an offset of 50 px then gives asin(0.433) ≈ 0.448 rad, and 0.448
		// times 0.955 plus 0.5 is about 0.93.
		float angle = Mathf.Asin(Mathf.Clamp(scaleFactor * v, -1, 1));
		setupPosition(Mathf.Clamp01(angle * inverseAngle + .5f));
	}

	protected void Start() {
		// OnEnable calls Start before Unity does, so this guard keeps the measurement to a single
		// run.
		if (started) {
			return;
		}

		started = true;

		animationState = animationPad.PlayQueued(animationPad.clip.name, QueueMode.PlayNow);
		// Speed 0 freezes the clip, so it moves only through normalizedTime and Sample.
		animationState.speed = 0;
		setupPosition(0);

		Quaternion q = center.rotation;
		Vector3 p = viewCamera.WorldToScreenPoint(dragCollider.transform.position);

		setupPosition(0.5f);

		Quaternion r = center.rotation;
		basePoint = viewCamera.WorldToScreenPoint(dragCollider.transform.position);
		Vector3 h = p - basePoint;
		float a = Mathf.Abs(orientation == Orientation.Horizontal ? h.x : h.y);
		float angle = Quaternion.Angle(q, r);
		angle *= Mathf.Deg2Rad;

		scaleFactor = Mathf.Sin(angle) / a;
		inverseAngle = 1 / angle;
	}

	protected void OnEnable() {
		Start();

		setupPosition (0.5f);

		canSwipe = true;

		EasyTouch.On_SwipeStart += OnSwipeStart;
		EasyTouch.On_Swipe += OnSwipe;
		EasyTouch.On_SwipeEnd += OnSwipeEnd;
		EasyTouch.On_Cancel += OnCancel;
	}

	protected void OnDisable() {
		canSwipe = false;

		EasyTouch.On_SwipeStart -= OnSwipeStart;
		EasyTouch.On_Swipe -= OnSwipe;
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
		EasyTouch.On_Cancel -= OnCancel;
	}

	protected void OnDestroy() {
		OnDisable();
	}

	protected int swipeIndex = -1;

	protected Vector2 gestureStartPosition;
	protected float startAngle;

	protected void OnSwipeStart(Gesture gesture) {
		if (!canSwipe) {
			return;
		}

		if (blockSwipe) {
			// While blocked, a new swipe sends the pad home instead of grabbing it.
			StartCoroutine(returnBack());
			return;
		}

		if (swipeIndex >= 0) {
			return;
		}

		if (area.drop(gesture.startPosition) == null) {
			return;
		}

		swipeIndex = gesture.fingerIndex;

		startingPoint = viewCamera.WorldToScreenPoint (dragCollider.transform.position);

		// Stops a running returnBack so it does not pull against the finger.
		StopAllCoroutines();

		gestureStartPosition = gesture.position;
		startAngle = value;
	}

	protected void OnSwipe(Gesture gesture) {
		if (!canSwipe || blockSwipe) {
			swipeIndex = -1;
			return;
		}

		if (swipeIndex != gesture.fingerIndex) {
			return;
		}

		// The offset from rest is the handle's screen position at swipe start plus the finger's
		// travel, so a swipe begun off center continues from where the pad was.
		Vector2 v = (Vector2) (startingPoint + (Vector3) (gesture.position - gestureStartPosition) - basePoint);

		if (invertAxis) {
			v = -v;
		}

		setupPosition(v);
	}

	protected void OnSwipeEnd(Gesture gesture) {
		if (!canSwipe || blockSwipe || swipeIndex < 0) {
			swipeIndex = -1;
			return;
		}

		if (swipeIndex != gesture.fingerIndex) {
			return;
		}

		StartCoroutine (returnBack ());

		swipeIndex = -1;
	}

	protected void OnCancel(Gesture gesture) {
		OnSwipeEnd(gesture);
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
	}

	private IEnumerator returnBack() {
		// Min and Max land exactly on 0.5, so the loop ends. At returnParamPerSecond 2 and 0.02 s
		// frames, each step is 0.04, so the pad reaches 0.5 from 1 in 13 frames.
		while (currentPosition != 0.5f) {
			float delta = Time.deltaTime * returnParamPerSecond;
			float value = currentPosition;

			if (currentPosition < 0.5f) {
				value = Mathf.Min(.5f, value + delta);
			} else {
				value = Mathf.Max(.5f, value - delta);
			}

			setupPosition(value);

			yield return null;
		}
	}
}
