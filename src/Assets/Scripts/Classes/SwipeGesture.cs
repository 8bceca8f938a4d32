/*
 * Decides for each swipe event whether to capture it, and at swipe end sends the swipe vector to
 * every active ISwipeGesture target. Touches with more than one finger, starts outside area,
 * unlisted directions and swipes that are too slow are not captured. Slowness is judged by a
 * smoothed speed and by the overall speed, with thresholds from InputOptions. Until
 * swipeMinimumTime has passed, the swipe is captured without those checks. The smoothed speed
 * resets to -1 after a successful end and on cancel.
 */
using UnityEngine;
using System;
using HedgehogTeam.EasyTouch;

public class SwipeGesture : InputSpecialization
{
	public EasyTouch.SwipeDirection[] directions = new EasyTouch.SwipeDirection[0];
	public DropArea area;

	protected SwipeGesture.ISwipeGesture[] gestures;

	protected float localSpeed = -1;

	public override float basePriority
	{
		get { return 0.4f; }
	}

	protected State test(Gesture gesture, bool end)
	{
		if(inputOptions == null)
			inputOptions = InputOptions.current;

		if(gesture.touchCount > 1)
			return State.DontCapture;

		if(area != null && area.drop(gesture.startPosition) == null)
			return State.DontCapture;

		// local speed

		float speed = gesture.deltaPosition.magnitude / Screen.height / gesture.deltaTime;

		if(localSpeed < 0)
			localSpeed = speed;
		else
		{
			// Exponential smoothing: with a weight of 10 and deltaTime 0.02, dt is 0.2, so a
			// smoothed speed of 1 and a new sample of 2 give 1.2; the first sample is taken as it
			// is.
			float dt = Mathf.Min(inputOptions.swipeLocalWeightSpeed * gesture.deltaTime, 1.0f);
			localSpeed *= 1f - dt;
			localSpeed += speed * dt;
			localSpeed = Mathf.Max(localSpeed, 0f);
		}
		localSpeed = Mathf.Min(localSpeed, inputOptions.swipeLocalMaximumSpeed);

		// general

		if(gesture.actionTime < inputOptions.swipeMinimumTime)
			return State.Capture;

		if(Array.IndexOf(directions, gesture.swipe) < 0)
			return State.DontCapture;

		if(localSpeed < inputOptions.swipeLocalMinimumSpeed)
			return State.DontCapture;

		// Straight-line distance from the start, divided by the whole elapsed time.
		float actualSpeed = Vector2.Distance(gesture.startPosition, gesture.position) / Screen.height / gesture.actionTime;
		if(actualSpeed < inputOptions.swipeMinimumSpeed)
			return State.DontCapture;

		if(end)
		{
			foreach(var g in getActives(gestures))
				g.swipe(gesture.swipeVector);
			localSpeed = -1;
		}
		return State.Capture;
	}

	public override State OnSwipeStart(Gesture gesture)
	{
		return test(gesture, false);
	}

	public override State OnSwipe(Gesture gesture)
	{
		return test(gesture, false);
	}

	public override State OnSwipeEnd(Gesture gesture)
	{
		return test(gesture, true);
	}

	public override void OnCancel(Gesture gesture)
	{
		localSpeed = -1;
	}

	protected void Awake()
	{
		gestures = getTargets<ISwipeGesture>();
	}

	public interface ISwipeGesture
	{
		void swipe(Vector2 direction);
	}
}
