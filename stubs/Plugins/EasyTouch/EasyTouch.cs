// Replacement for the EasyTouch plugin (HedgehogTeam): the component on the "TouchManager" object turns the
// engine's touches into gestures every frame and raises them as its static events.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public delegate void GestureHandler(Gesture gesture);

	public class Gesture
	{
		public int fingerIndex;
		public int touchCount;
		public Vector2 position;
		public Vector2 startPosition;
		public Vector2 deltaPosition;
		public float deltaTime;
		public float actionTime;
		public EasyTouch.SwipeDirection swipe;
		public Vector2 swipeVector;
		public float twoFingerDistance;
		public float twistAngle;
	}

	// The directions as the namespace names them; the same values as EasyTouch.SwipeDirection.
	public static class SwipeDirection
	{
		public const EasyTouch.SwipeDirection None = EasyTouch.SwipeDirection.None;
	}

	public class EasyTouch : MonoBehaviour
	{
		public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight }

		/// <summary>
		/// Only these events exist here; EasyTouch also raises others, such as On_DoubleTap and
		/// On_LongTap, which nothing in this class produces.
		/// </summary>
		public static event GestureHandler On_Cancel, On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap,
			On_SwipeStart, On_Swipe, On_SwipeEnd, On_TouchStart2Fingers, On_Pinch, On_PinchEnd;

		// A finger that moves this far (pixels) is swiping; a touch shorter than the tap time that does not swipe is a tap.
		public float swipeTolerance = 10f;
		public float maxTapTime = 0.5f;

		Vector2 start;
		float startTime;
		bool swiping, pinching, twoDown;
		float startDistance, startAngle;

		void Update()
		{
			// Only Input.touches is read, so the mouse makes no gestures here, unlike EasyTouch,
			// which can treat the mouse as a finger in the editor.
			Touch[] touches = Input.touches;
			if (touches.Length >= 2) { twoFingers(touches[0], touches[1]); return; }
			if (twoDown) endTwoFingers(touches.Length > 0 ? touches[0] : default(Touch));
			if (touches.Length == 1) oneFinger(touches[0]);
		}

		void oneFinger(Touch t)
		{
			switch (t.phase)
			{
				case TouchPhase.Began:
					start = t.position;
					startTime = Time.time;
					swiping = false;
					raise(On_TouchStart, gesture(t));
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					raise(On_TouchDown, gesture(t));
					if (!swiping && (t.position - start).magnitude >= swipeTolerance)
					{
						swiping = true;
						raise(On_SwipeStart, gesture(t));
					}
					else if (swiping) raise(On_Swipe, gesture(t));
					break;
				case TouchPhase.Ended:
					if (swiping) raise(On_SwipeEnd, gesture(t));
					else if (Time.time - startTime <= maxTapTime) raise(On_SimpleTap, gesture(t));
					swiping = false;
					raise(On_TouchUp, gesture(t));
					break;
				case TouchPhase.Canceled:
					swiping = false;
					raise(On_Cancel, gesture(t));
					break;
			}
		}

		void twoFingers(Touch a, Touch b)
		{
			float distance = Vector2.Distance(a.position, b.position);
			float angle = Mathf.Atan2(b.position.y - a.position.y, b.position.x - a.position.x) * Mathf.Rad2Deg;
			bool ending = a.phase == TouchPhase.Ended || b.phase == TouchPhase.Ended || a.phase == TouchPhase.Canceled || b.phase == TouchPhase.Canceled;
			if (!twoDown)
			{
				if (ending) return;
				twoDown = true;
				if (swiping) { swiping = false; raise(On_Cancel, gesture(a)); }
				startDistance = distance;
				startAngle = angle;
				startTime = Time.time;
				raise(On_TouchStart2Fingers, pinchGesture(a, distance, angle));
			}
			else if (ending) endTwoFingers(a, distance, angle);
			else if (pinching || distance != startDistance)
			{
				pinching = true;
				raise(On_Pinch, pinchGesture(a, distance, angle));
			}
		}

		void endTwoFingers(Touch a, float distance = 0, float angle = 0)
		{
			twoDown = false;
			if (pinching) { pinching = false; raise(On_PinchEnd, pinchGesture(a, distance, angle)); }
		}

		Gesture gesture(Touch t)
		{
			Vector2 v = t.position - start;
			return new Gesture
			{
				fingerIndex = t.fingerId, touchCount = Input.touchCount, position = t.position, startPosition = start,
				deltaPosition = t.deltaPosition, deltaTime = Time.deltaTime, actionTime = Time.time - startTime,
				swipe = direction(v), swipeVector = v
			};
		}

		Gesture pinchGesture(Touch t, float distance, float angle)
		{
			float twist = (angle - startAngle) % 360f;
			return new Gesture
			{
				fingerIndex = t.fingerId, touchCount = Input.touchCount, position = t.position, startPosition = start, deltaTime = Time.deltaTime,
				actionTime = Time.time - startTime, twoFingerDistance = distance, twistAngle = twist > 180f ? twist - 360f : twist < -180f ? twist + 360f : twist
			};
		}

		// Eight sectors of 45 degrees, centred on the axes and the diagonals.
		static SwipeDirection direction(Vector2 v)
		{
			if (v.sqrMagnitude < 1e-6f) return SwipeDirection.None;
			float a = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
			int sector = (int)Math.Round(a / 45f);
			switch ((sector + 8) % 8)
			{
				case 0: return SwipeDirection.Right;
				case 1: return SwipeDirection.UpRight;
				case 2: return SwipeDirection.Up;
				case 3: return SwipeDirection.UpLeft;
				case 4: return SwipeDirection.Left;
				case 5: return SwipeDirection.DownLeft;
				case 6: return SwipeDirection.Down;
				default: return SwipeDirection.DownRight;
			}
		}

		static void raise(GestureHandler handler, Gesture g) { if (handler != null) handler(g); }
	}
}
