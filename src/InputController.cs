/*
 * Abstract base for input handlers that receive events as typed bit flags and answer with an
 * optional mask. inputSocket routes each event by type to an unfiltered_ method, which by default
 * forwards to a hook of the same name; subclasses override the unfiltered_ layer to filter events
 * and the hook to act on them. A null answer means the event was not taken, and a value lets the
 * dispatcher narrow which types later controllers receive. The controller remembers the last
 * cancellable event and its data, so a later Cancel or Change can be turned into the matching end
 * event.
 */
using UnityEngine;

public abstract class InputController : MonoBehaviour {
	/// <summary>
	/// Bit mask of the event types this controller wants; the dispatcher skips any type outside it.
	/// </summary>
	protected int _filter;
	[HideInInspector]
	public int filter {
		get {
			return _filter;
		}
		protected set {
			_filter = value;
		}
	}

	/// <summary>
	/// The dispatcher offers events to higher-priority controllers first; the value is set from
	/// initialPriority in Awake.
	/// </summary>
	protected float _priority;
	[HideInInspector]
	public float priority {
		get {
			return _priority;
		}
		protected set {
			_priority = value;
		}
	}

	public float initialPriority = 1;

	/// <summary>
	/// Masks of lastAction types: cancelAsEnd lets a Cancel end that gesture, and the three change
	/// masks decide whether a Change reverts, cancels or ends it, checked in that order.
	/// </summary>
	protected int cancelAsEnd;
	protected int changeAsRevert;
	protected int changeAsCancel;
	protected int changeAsEnd;

	protected int lastAction;
	protected object lastData;

	/// <summary>
	/// Accepts the touchscreen types except raw touch events, partial touches, Cancel and Revert;
	/// by default a Cancel or a Change ends any ongoing gesture.
	/// </summary>
	protected void Awake () {
		filter = InputTypes.TouchScreen;
		filter &= ~InputTypes.TouchEvent;
		filter &= ~InputTypes.PartialTouch;
		filter &= ~InputTypes.Cancel;
		filter &= ~InputTypes.Revert;
		cancelAsEnd = InputTypes.All;
		changeAsRevert = 0;
		changeAsCancel = 0;
		changeAsEnd = InputTypes.All;
		priority = initialPriority;
	}

	/// <summary>
	/// The dispatcher calls this before offering each event; when no fingers are down, touch
	/// bookkeeping is cleared first.
	/// </summary>
	public virtual void sample() {
		if (Input.touchCount == 0)
			unfiltered_clearTouches();
		OnSample();
	}
	protected virtual void OnSample() {}

	public void reset() {
		lastAction = 0;
		OnReset();
	}
	protected virtual void OnReset() {}

	protected virtual void OnEnable() {}

	/// <summary>
	/// Disabling or destroying clears lastAction, so a stale gesture cannot later be replayed as an
	/// end.
	/// </summary>
	protected virtual void OnDisable() {
		reset();
	}

	protected virtual void OnDestroy() {
		reset();
	}
	
	public virtual int? inputSocket(InputTypes.Event evt) {
		// lastAction is stored before the event is routed, so when a Cancel or Change arrives it
		// still holds the gesture being interrupted.
		if ((evt.type & InputTypes.Cancellable) != 0) {
			lastAction = evt.type;
			lastData = evt.data;
		} else if ((evt.type & InputTypes.EndCancellable) != 0) {
			lastAction = 0;
		}
		if (evt.type == InputTypes.Acceleration)
			return unfiltered_acceleration((Vector3)evt.data);
		if (evt.type == InputTypes.TouchEvent)
			return unfiltered_touchEvent((Touch)evt.data);
		if (evt.type == InputTypes.PartialTouch)
			return unfiltered_touch((InputTypes.TouchInfo)evt.data, false);
		if (evt.type == InputTypes.Touch)
			return unfiltered_touch((InputTypes.TouchInfo)evt.data, true);
		if (evt.type == InputTypes.Drag)
			return unfiltered_drag((InputTypes.DragInfo)evt.data, false);
		if (evt.type == InputTypes.EndDrag)
			return unfiltered_drag((InputTypes.DragInfo)evt.data, true);
		if (evt.type == InputTypes.RotoTranslateScale)
			return unfiltered_rotoTranslateScale((InputTypes.RotoTranslateScaleInfo)evt.data, false);
		if (evt.type == InputTypes.EndRotoTranslateScale)
			return unfiltered_rotoTranslateScale((InputTypes.RotoTranslateScaleInfo)evt.data, true);
		if (evt.type == InputTypes.Other)
			return unfiltered_other();
		if (evt.type == InputTypes.Revert)
			return unfiltered_revert();
		if (evt.type == InputTypes.Cancel)
			return unfiltered_cancel();
		if (evt.type == InputTypes.Change)
			return unfiltered_change((InputTypes.Event)evt.data);
		// An event type with no route logs an error and counts as not taken.
		Debug.LogError("Tipo non previsto");
		return null;
	}

	protected virtual void unfiltered_clearTouches() {
		clearTouches();
	}
	protected virtual void clearTouches() {}

	protected virtual int? unfiltered_acceleration(Vector3 a) {
		return acceleration(a);
	}
	protected virtual int? acceleration(Vector3 a) {
		return null;
	}

	protected virtual int? unfiltered_touchEvent(Touch touch) {
		return touchEvent(touch);
	}
	protected virtual int? touchEvent(Touch touch) {
		return null;
	}

	protected virtual int? unfiltered_touch(InputTypes.TouchInfo info, bool end) {
		return touch(info, end);
	}
	protected virtual int? touch(InputTypes.TouchInfo info, bool end) {
		return null;
	}

	protected virtual int? unfiltered_drag(InputTypes.DragInfo info, bool end) {
		return drag(info, end);
	}
	protected virtual int? drag(InputTypes.DragInfo info, bool end) {
		return null;
	}

	protected virtual int? unfiltered_rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end) {
		return rotoTranslateScale(info, end);
	}
	protected virtual int? rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end) {
		return null;
	}

	protected virtual int? unfiltered_other() {
		return other();
	}
	protected virtual int? other() {
		return null;
	}
	
	protected virtual int? unfiltered_revert() {
		return revert();
	}
	protected virtual int? revert() {
		return null;
	}

	/// <summary>
	/// A non-null answer from the subclass cancel hook wins. Otherwise, unless reset is set, the
	/// last cancellable gesture is replayed as its end; for example, a Drag stored in lastData is
	/// sent to drag with end true.
	/// </summary>
	protected virtual int? unfiltered_cancel(bool reset = false) {
		int? maybe = cancel(reset);
		if (maybe != null)
			return maybe;
		if (reset)
			return null;
		if ((cancelAsEnd & lastAction) == 0)
			return null;
		if (lastAction == InputTypes.PartialTouch)
			return touch((InputTypes.TouchInfo)lastData, true);
		if (lastAction == InputTypes.Drag)
			return drag((InputTypes.DragInfo)lastData, true);
		if (lastAction == InputTypes.RotoTranslateScale)
			return rotoTranslateScale((InputTypes.RotoTranslateScaleInfo)lastData, true);
		// Any other lastAction inside cancelAsEnd has no end form, so it is logged and ignored.
		Debug.LogError("Ultimo input di tipo non supportato");
		return null;
	}
	protected virtual int? cancel(bool reset = false) {
		return null;
	}
	
	/// <summary>
	/// After the change hook, the first of changeAsRevert, changeAsCancel and changeAsEnd that
	/// contains lastAction decides the outcome; with the Awake defaults only changeAsEnd matches,
	/// so a Change ends the current gesture.
	/// </summary>
	protected virtual int? unfiltered_change(InputTypes.Event evt) {
		int? maybe = change(evt);
		if (maybe != null)
			return maybe;
		if ((changeAsRevert & lastAction) != 0)
			return revert();
		if ((changeAsCancel & lastAction) != 0)
			return cancel();
		if ((changeAsEnd & lastAction) != 0) {
			if (lastAction == InputTypes.PartialTouch)
				return touch((InputTypes.TouchInfo)lastData, true);
			if (lastAction == InputTypes.Drag)
				return drag((InputTypes.DragInfo)lastData, true);
			if (lastAction == InputTypes.RotoTranslateScale)
				return rotoTranslateScale((InputTypes.RotoTranslateScaleInfo)lastData, true);
		}
		return null;
	}
	protected virtual int? change(InputTypes.Event evt) {
		return null;
	}
}
