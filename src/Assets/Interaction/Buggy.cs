/*
 * Lets a single finger drag a buggy model open through three chained animations, as if pulling it
 * along a path of bone points. When the icon sends DragAction, a lazily built BuggyMultitouchEvent
 * is enabled on the panel's multitouch bank. It activates on a one-finger drag that starts on
 * dragCollider. On every later move it projects the finger onto the screen-space path segments and
 * calls setState to pose the matching clip. The event's state and t persist between drags, so
 * reopening restores the last pose, and ExitDragAction disables the event.
 */
using UnityEngine;
using System.Collections.Generic;

public class Buggy : MonoBehaviour {
	public ShowObjects objects;
	public GameObject buggy;
	public BonePositionInformations pos1;
	public BonePositionInformations pos2;
	public BonePositionInformations pos3;

	public Camera inputCamera;
	public DropArea dragCollider;

	/// <summary>
	/// One frozen clip per path segment: index j plays "open(j+1)" while the finger is on segment
	/// j.
	/// </summary>
	protected AnimationState[] animStates;
	protected bool initialized = false;
	protected BuggyMultitouchEvent mtevent;

	/// <summary>
	/// Runs once, and both DragAction and ExitDragAction call it, so the event exists before it is
	/// enabled or disabled.
	/// </summary>
	protected void init() {
		if(initialized) return;

		IconPannel i = DraggableInputStateMachine.getPannel(transform);
		AutomataBankMultitouch stateMachine = i.multiTouchBank;

		animStates = new AnimationState[3];
		animStates[0] = buggy.GetComponent<Animation>()["open1"];
		animStates[1] = buggy.GetComponent<Animation>()["open2"];
		animStates[2] = buggy.GetComponent<Animation>()["open3"];

		mtevent = new BuggyMultitouchEvent(this);
		stateMachine.register(mtevent);

		initialized = true;
	}

	/// <summary>
	/// Shows only the buggy and reapplies the pose the event last computed before enabling touch
	/// handling; DraggableIcon.doAction sends this message by name.
	/// </summary>
	public void DragAction(Icon.Action action) {
		init();
		objects.showOnly(buggy);
		setState(mtevent.state, mtevent.t);
		mtevent.enable(true);
	}

	/// <summary>
	/// Sent by DraggableIcon.exitAction with the icon. While disabled, listenEvent never requests
	/// activation and an active event cancels itself.
	/// </summary>
	public void ExitDragAction(DraggableIcon icon) {
		init();
		mtevent.disable();
	}

	public class BuggyMultitouchEvent : MultitouchEvent {
		/// <summary>
		/// Current segment index (0 to 2) and progress along it (0 to 1), read back by
		/// Buggy.DragAction to restore the pose.
		/// </summary>
		public int state;
		public float t;
		protected Buggy buggy;
		protected int touchNumber;
		protected bool correctTouchNumber;
		protected Vector2 partialDrag;
		/// <summary>
		/// Screen position of the current pose when the drag began; finger movement is measured
		/// from it.
		/// </summary>
		protected Vector2 startingPoint;

		public BuggyMultitouchEvent(Buggy b) : base(true) {
			this.buggy = b;
			this.state = 0;
			this.t = 0.0f;
		}

		/// <summary>
		/// Decides whether a new drag should take over, but only sets shouldBeActive and leaves
		/// activation to the bank.
		/// </summary>
		public override void listenEvent(int? i) {
			// correctTouchNumber latches false once a second finger, a disabled or already active
			// event, or an incomplete release is seen, and it only clears again when no touches
			// remain.
			if(this.parent.touchCount == 0) this.correctTouchNumber = true;

			if(!this.isEnabled() || this.isActive) this.correctTouchNumber = false;

			if(this.parent.touchCount > 1) this.correctTouchNumber = false;

			if(!this.completeRelease) this.correctTouchNumber = false;


			if(this.parent.touchCount != 1 || !this.correctTouchNumber) {
				return;
			}

			// The closing event of a touch cannot start a drag.
			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End || this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) {
				return;
			}

			AutomataBankMultitouch.InfoTouch touch = new AutomataBankMultitouch.InfoTouch();
			// With exactly one touch present, the loop leaves that touch and its id.
			foreach(KeyValuePair<int, AutomataBankMultitouch.InfoTouch> t in this.parent.touches) {
				touch = t.Value;
				this.touchNumber = t.Key;
			}

			// The drag must begin inside dragCollider, tested at the touch's start point.
			DropArea target = this.buggy.dragCollider.drop(this.parent.touches[this.touchNumber].start);
			if(target == null) return;

			// A squared length of 16 means the finger must travel at least 4 units before the drag
			// activates, so taps are ignored.
			if(touch.totalDrag.sqrMagnitude < 16) return;

			// Path endpoints are buggy-local bone positions turned into world space, so the path
			// follows the buggy's transform.
			Vector3 first = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(this.state));
			Vector3 second = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(this.state + 1));

			// The anchor is the current pose's point on its segment; for example, t = 0.5 gives
			// the segment midpoint.
			this.startingPoint = buggy.inputCamera.WorldToScreenPoint(Vector3.Lerp(first, second, this.t));

			this.partialDrag = new Vector2(
					Mathf.Lerp(touch.totalDrag.x, -4.0f, 4.0f),
					Mathf.Lerp(touch.totalDrag.y, -4.0f, 4.0f)
					);

			this.shouldBeActive = true;
		}

		/// <summary>
		/// Runs for each touch event while active and maps the finger to a segment and a normalized
		/// time.
		/// </summary>
		public override void listenEventActive(int? i) {
			if(!this.isConfirmed) {
				this.isConfirmed = true;
			}

			if(!this.isEnabled()) {
				this.cancel();
				return;
			}

			int touchCount = this.parent.touchCount;
			// On End or Cancel the count is raised by one, so the closing event of the lone touch
			// still passes the single-touch check.
			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End || this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) touchCount ++;

			if(touchCount != 1) {
				this.cancel();
				return;
			}

			// Events from other touches are ignored.
			if(!i.HasValue || i.Value != this.touchNumber) return;

			Vector2 delta = this.parent.touches[this.touchNumber].totalDrag - this.partialDrag;
			
			// Segments are tried in order, and the first whose end the finger has not passed is
			// used. Segment 2 is taken whatever the finger position.
			for(int j = 0; j <= 2; j++) {
				Vector3 first = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(j));
				Vector3 second = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(j + 1));

				Vector2 screenFirst = this.buggy.inputCamera.WorldToScreenPoint(first);
				Vector2 screenSecond = this.buggy.inputCamera.WorldToScreenPoint(second);

				Vector2 direction = (screenSecond - screenFirst).normalized;

				// Projecting both endpoints and the finger point (anchor plus drag) onto the
				// segment's screen direction reduces the test to one dimension.
				float firstProj = Vector2.Dot(screenFirst, direction);
				float secondProj = Vector2.Dot(screenSecond, direction);
				float delta2 = Vector2.Dot(startingPoint + delta, direction);	

				if(delta2 < secondProj && firstProj >= secondProj && j != 2) continue;
				if(delta2 > secondProj && firstProj <= secondProj && j != 2) continue;

				// A segment that collapses to one screen point gives t = 0. Otherwise, projections
				// of 100 and 200 with the finger at 150 give t = 0.5, and 260 on the last segment
				// clamps to 1.
				if(firstProj == secondProj) this.t = 0; else
					this.t = Mathf.Clamp(Mathf.InverseLerp(firstProj, secondProj, delta2), 0, 1);
				
				this.state = j;
				break;
			}

			this.buggy.setState(this.state, this.t);

			// End finishes the drag and keeps the pose, while Cancel goes through cancel.
			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End) {
				this.isEnded = true;
			} else if(this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) {
				this.cancel();
			}
		}
	}

	/// <summary>
	/// Maps path point indices to buggy-local bone positions: 0 comes from pos1, 1 from pos2, and 2
	/// and 3 from the first two entries of pos3, since the segment loop asks for up to index 3.
	/// </summary>
	public Vector3 getPosition(int index) {
		switch(index) {
			case 0:
				return this.pos1.positions[0];
			case 1:
				return this.pos2.positions[0];
			default:
				return this.pos3.positions[index - 2];
		}
	}

	/// <summary>
	/// Poses the model at a fixed point of one clip, and state must be 0 to 2. The other clips are
	/// disabled and the chosen one is stopped (speed 0) and clamped so that t = 1 holds the last
	/// frame. Sample then applies the pose at once.
	/// </summary>
	public void setState(int state, float t) {
		foreach(AnimationState s in animStates) {
			if(s != animStates[state]) s.enabled = false;
		}

		AnimationState current = animStates[state];
		current.speed  = 0;
		current.wrapMode = WrapMode.ClampForever;
		current.weight = 1.0f;
		current.enabled = true;
		current.normalizedTime = t;
		this.buggy.GetComponent<Animation>().Sample();
	}
}
