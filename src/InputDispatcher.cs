/*
 * Offers each input event to every InputController under this object, putting controllers with an
 * ongoing claimed gesture first and then ordering by higher priority. Each controller may return a
 * mask that is ANDed into a running mask, which lets it withhold event types from the controllers
 * after it; the final mask is returned. For each controller the dispatcher tracks which
 * cancellable events it has seen and clears those bits when the matching end event arrives.
 */
using System;
using UnityEngine;

public class InputDispatcher : MonoBehaviour {
	private struct Controller {
		public InputController controller;
		public int lastActions;
		public bool filtering;
	}
    private Controller[] controllers;

	private void Start () {
		// Passing true includes inactive children, so controllers that are enabled later are
		// already listed.
		InputController[] cs = GetComponentsInChildren<InputController>(true);
		controllers = new Controller[cs.Length];
		for (int i = 0; i < cs.Length; i++) {
			cs[i].reset();
			controllers[i].controller = cs[i];
			controllers[i].lastActions = 0;
			controllers[i].filtering = false;
		}
	}

	/// <summary>
	/// Filtering controllers come first, then the order is by descending priority; for example,
	/// priorities 1 and 3 put the 3 first.
	/// </summary>
	static Comparison<Controller> controllerOrder = delegate(Controller x, Controller y) {
		if (x.filtering && !y.filtering)
			return -1;
		if (y.filtering && !x.filtering)
			return 1;
		return -(x.controller.priority.CompareTo(y.controller.priority));
	};

	public int dispatchEvent(InputTypes.Event ievt, int? initialMask = null) {
		int mask = initialMask.HasValue ? initialMask.Value : InputTypes.All;

		Array.Sort(controllers, controllerOrder);

		for (int i = 0; i < controllers.Length; i++) {
			InputController controller = controllers[i].controller;
			int lastActions = controllers[i].lastActions;
			InputTypes.Event evt = ievt;
			if ((evt.type & InputTypes.Utilities) != 0 ||
				InputTypes.compareEventContinuation(evt.type, lastActions))
				controllers[i].filtering = false;
			// An inactive or disabled controller loses its gesture state and receives nothing.
			if (!controller.gameObject.activeInHierarchy || !controller.enabled) {
				controllers[i].lastActions = 0;
				controllers[i].filtering = false;
				continue;
			}

			controller.sample();
			if ((evt.type & controller.filter) == 0) {
				continue;
			}

			// A type still in the mask is fresh; a Cancel or Change also goes through when its bit
			// is in this controller's lastActions.
			bool fresh = (evt.type & mask) != 0;
			bool lastCancel = (evt.type & lastActions) != 0 &&
				(evt.type == InputTypes.Cancel || evt.type == InputTypes.Change);

			if (!fresh && !lastCancel) {
				// A masked-out event that continues this controller's gesture and carries the
				// Revert bit is delivered as a plain Revert with no data.
				if ((evt.type & InputTypes.Revert) != 0 &&
					InputTypes.compareEventContinuation(evt.type, lastActions)) {
					evt.type = InputTypes.Revert;
					evt.data = null;
					controller.inputSocket(evt);
				}
				continue;
			}

			int? maybe = controller.inputSocket(evt);
			if (maybe != null)
				mask &= maybe.Value;
			if ((evt.type & InputTypes.Cancellable) != 0) {
				// Claiming a cancellable event marks the controller as filtering, which sorts it
				// first on the next dispatch.
				controllers[i].lastActions |= evt.type;
				if (maybe != null)
					controllers[i].filtering = true;
			}
		}

		// An end event clears the matching cancellable bits from every controller, and any
		// controller left with none stops filtering.
		if ((ievt.type & InputTypes.EndCancellable) != 0) {
			for (int i = 0; i < controllers.Length; i++) {
				controllers[i].lastActions &= ~InputTypes.correspondentCancellableEvent(ievt.type);
				if (controllers[i].lastActions == 0)
					controllers[i].filtering = false;
			}
		}

		return mask;
	}
}
