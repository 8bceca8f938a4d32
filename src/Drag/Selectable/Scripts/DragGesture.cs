/*
 * Turns EasyTouch swipe callbacks into drag events for every target implementing IDragGesture. A
 * drag starts only inside the optional drop area, and events reach the active targets only once
 * started is set. Subclasses shape this through skip, which captures input without sending it, and
 * test, which can refuse a gesture before it starts. An input-stack reset or a cancel ends an
 * unfinished drag with the last gesture seen. Ping mode sends an empty ping DragInfo ahead of
 * every send.
 */
using UnityEngine;
using Utilities;
using HedgehogTeam.EasyTouch;

public class DragGesture : InputSpecialization {
	
	public DropArea area;
	public bool sendPing;

	protected Gesture oldGesture;
	protected IDragGesture[] gestures;
	protected bool started, ended;

	public override float basePriority {
		get {
			return 0.1f;
		}
	}

	public interface IDragGesture {
		void drag(DragInfo info);
	}

	public struct DragInfo {
		public bool start;
		public bool stop;
		public Vector2 startPos;
		public Vector2 endPos;
		public float deltaTime;
		public DropArea area;
		public bool ping;

		public DragInfo(Gesture gesture, bool _start = false, bool _stop = false, DropArea _area = null) {
			this.start = _start;
			this.stop = _stop;
			this.area = _area;

			this.deltaTime = gesture.actionTime;
			this.startPos = gesture.startPosition;
			this.endPos = gesture.position;

			ping = false;
		}

		public DragInfo(bool sendPing) {
			this.start = false;
			this.stop = false;
			this.area = null;
			
			this.deltaTime = 0;
			this.startPos = Vector2.zero;
			this.endPos = Vector2.zero;

			ping = sendPing;
		}

		public Vector2 delta {
			get {
				return endPos - startPos;
			}
		}

		public bool inArea {
			get {
				// With no area, every position counts as inside.
				return area == null || area.drop(endPos) != null;
			}
		}
	}

	protected virtual bool skip(Gesture gesture){
		return false;
	}

	protected virtual bool test(Gesture gesture){
		return true;
	}

	protected override void OnInitialize(){
		inputStack.onReset += OnReset;
	}

	protected override void OnDeinitialize(){
		inputStack.onReset -= OnReset;
	}

	protected virtual void OnReset(){
		if (started && !ended) {
			OnSwipeEnd(oldGesture);
		}

		started = false;
		ended = false;
	}

	protected bool resume(Gesture gesture){
		if (skip(gesture)) {
			return true;
		}

		if (!started && !test(gesture)) {
			return false;
		}

		// If no drag has started yet, a move or end callback tries to start one here.
		return started || OnSwipeStart(gesture) == State.Capture;
	}

	protected bool send(Gesture gesture, bool start = false, bool stop = false){
		if (sendPing) {
			DragInfo di = new DragInfo(true);
			foreach (IDragGesture dragGesture in getActives<IDragGesture>(gestures)) {
				dragGesture.drag(di);
			}
		}

		if (skip(gesture)) {
			return true;
		}

		if (!started && !test(gesture)) {
			return false;
		}

		oldGesture = gesture;

		DragInfo d = new DragInfo(gesture, start, stop, area);
		if (started) {
			foreach (IDragGesture dragGesture in getActives<IDragGesture>(gestures)) {
				dragGesture.drag(d);
			}
		}
		return true;
	}

	public override State OnSwipeStart(Gesture gesture)
	{
		if (area != null && area.drop(gesture.startPosition) == null) {
			return State.DontCapture;
		}

		// A skipped gesture is captured without starting the drag, so later callbacks check skip
		// again.
		if (!skip(gesture)) {
			started = true;
		}

		if (send(gesture, true)) {
			return State.Capture;
		}
		// send refused the gesture through test, so the start is undone.
		started = false;
		return State.DontCapture;
	}

	public override State OnSwipe (Gesture gesture)
	{
		if (!resume (gesture)) {
			return State.DontCapture;
		}

		if (send (gesture)) {
			return State.Capture;
		}
		return State.DontCapture;
	}

	public override State OnSwipeEnd (Gesture gesture)
	{
		if (!resume(gesture)) {
			return State.DontCapture;
		}

		// ended is set only after a started drag sends its stop event, which keeps OnReset from
		// sending a second one.
		if (send(gesture, false, true) && started) {
			ended = true;
			return State.Capture;
		}
		return State.DontCapture;
	}

	public override void OnCancel (Gesture gesture)
	{
		OnSwipeEnd (oldGesture);
	}

	protected void Awake() {
		gestures = getTargets<IDragGesture> ();
	}
}
