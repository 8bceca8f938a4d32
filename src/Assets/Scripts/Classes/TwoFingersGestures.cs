/*
 * Turns two-finger start, pinch, pinch end, touch up and cancel events into RotoScaleInfo values
 * and sends them to every active ITwoFingersGestures target. The two-finger start fixes the
 * starting size, position and twist angle. Each later event copies those from the previous info
 * and reports changes against them. Touch up and cancel replay the last gesture as a pinch end
 * with stop set. Only start and pinch events capture input.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class TwoFingersGestures : InputSpecialization
{
	protected Gesture oldGesture;
	protected RotoScaleInfo oldRotoScaleInfo;

	protected ITwoFingersGestures[] gestures;

	protected bool current;

	protected void send(Gesture gesture, bool? b = null)
	{
		oldGesture = gesture;
		// true starts a new baseline from this gesture; false or null carries the previous
		// baseline forward.
		oldRotoScaleInfo = new RotoScaleInfo(gesture, b.HasValue && b.Value ? default(RotoScaleInfo?) : oldRotoScaleInfo, b);
		foreach(var g in getActives(gestures))
			g.rotoScale(oldRotoScaleInfo);
	}

	protected void Awake()
	{
		gestures = getTargets<ITwoFingersGestures>();
	}

	public override void OnCancel(Gesture gesture)
	{
		// do the usual things as if it ends
		OnTouchUp(gesture);
	}
	public override State OnTouchUp(Gesture gesture)
	{
		// do what happens on pinch end
		OnPinchEnd(oldGesture);
		return State.DontCapture;
	}

	public override State OnTouchStart2Fingers(Gesture gesture)
	{
		send(gesture, true);
		return State.Capture;
	}
	public override State OnPinch(Gesture gesture)
	{
		send(gesture);
		return State.Capture;
	}
	public override State OnPinchEnd(Gesture gesture)
	{
		send(gesture, false);
		return State.DontCapture;
	}

	// nested classes

	public struct RotoScaleInfo
	{
		public bool start, stop;
		public float startSize, startRotation;
		public Vector2 startPosition;
		public float deltaSize, deltaRotation;
		public Vector2 deltaPosition;

		public RotoScaleInfo(Gesture gesture, RotoScaleInfo? old, bool? b = null)
		{
			if(old == null)
			{
				startSize = gesture.twoFingerDistance;
				startPosition = gesture.position;
				startRotation = gesture.twistAngle;
			}
			else
			{
				startSize = old.Value.startSize;
				startPosition = old.Value.startPosition;
				startRotation = old.Value.startRotation;
			}
			// Size is a ratio and the others are differences: a start distance of 200 and a
			// current distance of 300 give 1.5.
			deltaSize = gesture.twoFingerDistance / startSize;
			deltaPosition = gesture.position - startPosition;
			deltaRotation = gesture.twistAngle - startRotation;
			// true marks a start, false marks a stop, and null, as used by a plain pinch, marks
			// neither.
			start = b.HasValue && b.Value;
			stop = b.HasValue && !b.Value;
		}
	}
	public interface ITwoFingersGestures
	{
		void rotoScale(RotoScaleInfo info);
	}
}
