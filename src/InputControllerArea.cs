/*
 * Restricts a controller to a screen region given by inArea and refuses events that fall outside
 * it unless an accept mask allows them. Touches are judged by their first position, drags by their
 * start and stop points, and two-finger gestures by both starts and both stops. Refused events go
 * to unacceptedAction instead of the normal hooks.
 */
using UnityEngine;

// Input controller che gestisce un eventi se l'input esterno puo' essere accettato, negato o glissa
// Equivale a: isRefused ? unacceptedAction() : inputEvent()

public abstract class InputControllerArea : InputController {
	/// <summary>
	/// A bit set here accepts that type even when it falls outside: acceptExtern covers touches,
	/// acceptFromExtern covers gestures that start outside, and acceptToExtern covers those that
	/// end outside.
	/// </summary>
	protected int acceptFromExtern;
	protected int acceptToExtern;
	protected int acceptExtern;

	protected bool fromExtern;
	protected bool toExtern;
	protected bool isExtern;
	
	/// <summary>
	/// True while an accepted gesture is running, so its starting point is judged only once.
	/// </summary>
	protected bool inDragAction;
	protected bool inMultiTouchAction;
	
	protected void Awake () {
		base.Awake();
		// Defaults: outside touches and gestures that start outside are refused, while gestures
		// may end outside.
		acceptFromExtern = acceptToExtern = 0;
		acceptToExtern = InputTypes.All;
		acceptExtern = 0;
		inDragAction = inMultiTouchAction = false;
	}

	protected override void OnReset() {
		base.OnReset();
		inDragAction = inMultiTouchAction = false;
	}

	private bool externRefused(int type) {
		return (acceptExtern & type) == 0;
	}
	private bool externRefusedFrom(int type) {
		return (acceptFromExtern & type) == 0;
	}
	private bool externRefusedTo(int type) {
		return (acceptToExtern & type) == 0;
	}
	private bool isRefused(int type) {
		return isExtern && externRefused(type);
	}
	private bool isRefusedFrom(int type) {
		return fromExtern && externRefusedFrom(type);
	}
	private bool isRefusedTo(int type) {
		return toExtern && externRefusedTo(type);
	}
	private bool isRefusedFromTo(int type) {
		return isRefusedFrom(type) || isRefusedTo(type);
	}

	protected abstract bool inArea(Vector2 point);

	protected override int? unfiltered_touch(InputTypes.TouchInfo info, bool end) {
		isExtern = !inArea(info.positions[0]);
		if (end && isRefused(InputTypes.Touch))
			return unacceptedAction(InputTypes.Touch, info, end);
		if (!end && isRefused(InputTypes.PartialTouch))
			return unacceptedAction(InputTypes.PartialTouch, info, end);
		return base.unfiltered_touch(info, end);
	}
	
	protected override int? unfiltered_drag(InputTypes.DragInfo info, bool end) {
		// fromExtern comes from info.start, while toExtern follows the current stop point; with
		// acceptFromExtern 0, a drag that starts outside is refused even after it moves inside.
		if (!inDragAction)
			fromExtern = !inArea(info.start);
		toExtern = !inArea(info.stop);
		if (end && isRefusedFromTo(InputTypes.EndDrag))
			return unacceptedAction(InputTypes.EndDrag, info, end);
		if (!end && isRefusedFromTo(InputTypes.Drag))
			return unacceptedAction(InputTypes.Drag, info, end);
		int? maybe = base.unfiltered_drag(info, end);
		// Only an accepted event changes the gesture flag: a non-end drag sets it, and an end drag
		// clears it.
		if (maybe != null)
			inDragAction = !end;
		return maybe;
	}
	
	protected override int? unfiltered_rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end) {
		if (!inMultiTouchAction)
			fromExtern = !inArea(info.starts[0]) || !inArea(info.starts[1]);
		toExtern = !inArea(info.stops[0]) || !inArea(info.stops[1]);
		if (end && isRefusedFromTo(InputTypes.EndRotoTranslateScale))
			return unacceptedAction(InputTypes.EndRotoTranslateScale, info, end);
		if (!end && isRefusedFromTo(InputTypes.RotoTranslateScale))
			return unacceptedAction(InputTypes.RotoTranslateScale, info, end);
		int? maybe = base.unfiltered_rotoTranslateScale(info, end);
		if (maybe != null)
			inMultiTouchAction = !end;
		return maybe;
	}
	
	protected virtual int? unfiltered_unacceptedAction(int type, object info, bool end) {
		return unacceptedAction(type, info, end);
	}
	/// <summary>
	/// Refused events answer null by default, so they remove nothing from the dispatcher's mask.
	/// </summary>
	protected virtual int? unacceptedAction(int type, object info, bool end) {
		return null;
	}
}
