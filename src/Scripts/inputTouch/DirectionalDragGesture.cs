/*
 * Narrows drag gestures to one axis or direction, with higher priority than plain drags. Unless
 * immediate, skip holds a gesture back until it lasts long enough or travels far enough and is
 * classed as a swipe. From then on the drag goes through.
 */
using UnityEngine;

public class DirectionalDragGesture : DragGesture {
	
	public bool immediate;
	public bool directional;

	public Vector2 direction = Vector2.up;
	public float coerenceMultiplier = 1f;

	protected bool skipped = false;

	public override float basePriority {
		get {
			return 0.3f;
		}
	}

	protected override void OnReset(){
		base.OnReset();
		skipped = false;
	}

	protected override bool skip(HedgehogTeam.EasyTouch.Gesture gesture){
		if (immediate || skipped) {
			return false;
		}

		if (inputOptions == null) {
			inputOptions = InputOptions.current;
		}

		float minimumStep = inputOptions.directionalDragMinimumStep * Screen.height;
		float dragLength = Vector2.Distance(gesture.startPosition, gesture.position);
		if (gesture.actionTime >= inputOptions.directionalDragMinimumTime ||
			dragLength >= minimumStep) {
			if (gesture.swipe == HedgehogTeam.EasyTouch.SwipeDirection.None) {
				return true;
			}
			// Remembered until reset, so the rest of this drag is never held back again.
			skipped = true;
			return false;
		}

		return true;
	}

	protected override bool test(HedgehogTeam.EasyTouch.Gesture gesture){
		// Compares direction with the vector from the current touch back to the start: moving
		// straight against direction gives 1 and sideways gives 0, and unless directional the sign
		// is dropped.
		float test = Vector2.Dot(direction.normalized, (gesture.startPosition - gesture.position).normalized);

		if (!directional) {
			test = Mathf.Abs(test);
		}

		return test > inputOptions.directionalDragCoerence*coerenceMultiplier;
	}

	protected void Start() {
	}
}
