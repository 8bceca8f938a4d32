/*
 * Icon that the user drags with one finger onto a DropArea. The constructor builds its
 * DIMultitouchEvent and hands it to the base class as base_evt. The event activates when a single
 * touch that started on the icon moves at least 4 units, then moves the icon with the finger and
 * asks dropArea on release where it landed. A hit ends the event and sends the parent a DragAction
 * naming the area, while a miss or any cancel resets the icon and sends one with no area. doAction
 * and exitAction forward to DragAction and ExitDragAction handlers on the same GameObject.
 */
using UnityEngine;

public class DraggableIcon : Icon {
	public DropArea dropArea;

	public class DragAction : Icon.Action {
		public DropArea area;

		public DragAction(DraggableIcon i, DropArea a = null) : base(i) { area = a; }
	}

	/// <summary>
	/// Falls back to a DropArea among the children, then among the parent's children.
	/// </summary>
	protected new void Awake() {
		base.Awake();

		texture.texture = this.normal;
		setSize(normal.width,normal.height);

		if(dropArea == null) {
			dropArea = GetComponentInChildren<DropArea>();
			if(dropArea == null) dropArea = transform.parent.GetComponentInChildren<DropArea>();
		}
	}

	public override void doAction(Icon.Action action) {
		// Components such as Buggy receive this by method name, and with DontRequireReceiver a
		// missing handler is not an error.
		SendMessage("DragAction", action, SendMessageOptions.DontRequireReceiver);
	}

	public override void exitAction() {
		SendMessage("ExitDragAction", this, SendMessageOptions.DontRequireReceiver);
	}

	protected DIMultitouchEvent evt;

	public DraggableIcon() {
		base_evt = evt = new DIMultitouchEvent(this);
	}

	public class DIMultitouchEvent : MultitouchEvent {
		protected DraggableIcon icon;
		protected int touchNumber;
		protected bool correctTouchNumber;
		protected Vector2 partialDrag;

		public DIMultitouchEvent(DraggableIcon di) : base(true, 1) {
			this.icon = di;
			this.correctTouchNumber = true;
		}

		public override void listenEvent(int? i) {
			// maybeActive is cleared on each call and set only while a touch on the icon has not
			// yet moved far enough.
			this.maybeActive = false;

			if(this.parent.touchCount == 0) this.correctTouchNumber = true;

			if(!this.isEnabled() || this.isActive) this.correctTouchNumber = false;

			if(this.parent.touchCount > 1) this.correctTouchNumber = false;

			if(!this.completeRelease) this.correctTouchNumber = false;

			// partiallyActive drops whenever there is not exactly one clean touch.
			if(this.parent.touchCount != 1 || !this.correctTouchNumber) {
				icon.partiallyActive = false;
				return;
			}

			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End || this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) {
				return;
			}

			AutomataBankMultitouch.InfoTouch touch = new AutomataBankMultitouch.InfoTouch();
			foreach(System.Collections.Generic.KeyValuePair<int, AutomataBankMultitouch.InfoTouch> t in this.parent.touches) {
				touch = t.Value;
				this.touchNumber = t.Key;
			}

			// Icon position and scale are screen fractions, and the hit rectangle is scaled to
			// pixels with a 20-pixel offset. For example, with x 0.5, scale 0.1 and a width of
			// 1000, the icon spans 450 to 550 and the rectangle spans 430 to 550.
			float minX = icon.transform.position.x - icon.transform.lossyScale.x / 2; 
			float minY = icon.transform.position.y - icon.transform.lossyScale.y / 2;
			float newScaleX = icon.transform.lossyScale.x;
			float newScaleY = icon.transform.lossyScale.y;
				
			Rect r = new Rect(minX * Screen.width - 20, minY * Screen.height - 20, newScaleX * Screen.width + 20, newScaleY * Screen.height + 20);
			if(!r.Contains(touch.start)) {
				return;
			}
			icon.partiallyActive = true;
				
			this.maybeActive = true;

			// A touch under 4 units of movement stays pending as maybeActive; beyond that the
			// event asks to become active.
			if(touch.totalDrag.sqrMagnitude < 16) return;
			this.partialDrag = new Vector2(
				Mathf.Lerp(touch.totalDrag.x, -4.0f, 4.0f),
				Mathf.Lerp(touch.totalDrag.y, -4.0f, 4.0f)
				);

			this.maybeActive = false;
			this.shouldBeActive = true;
		}

		public override void listenEventActive(int? i) {
			// On the first active call, shows the pressed texture and activates the icon.
			if(!this.isConfirmed) {
				this.isConfirmed = true;
				this.icon.pressed = true;
				this.icon.texture.texture = this.icon.touched;
				this.icon.activate();
			}

			if(!this.isEnabled()) {
				this.cancel();
				return;
			}

			int touchCount = this.parent.touchCount;
			// Raising the count on End or Cancel lets the lone touch's closing event pass the
			// single-touch check.
			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End || this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) touchCount ++;

			if(touchCount != 1) {
				this.cancel();
				return;
			}

			if(!i.HasValue || i.Value != this.touchNumber) return;
			AutomataBankMultitouch.InfoTouch touch = this.parent.touches[this.touchNumber];
			Vector2 td = touch.totalDrag - this.partialDrag;

			// lossy over local scale is the parents' combined scale, and the pixel drag is divided
			// by it. For example, lossy 0.2 and local 2 give 0.1, so a 30-pixel drag becomes 300.
			Vector3 lossy = this.icon.transform.lossyScale;
			Vector3 local = this.icon.transform.localScale;
			Vector2 relativeScale = new Vector2(lossy.x / local.x, lossy.y / local.y);
			Vector2 relativeDrag = new Vector2(td.x / relativeScale.x, td.y / relativeScale.y);

			this.icon.setPosition(relativeDrag + new Vector2(this.icon.startX * Screen.width, this.icon.startY * Screen.height));

			if(this.parent.lastEvent == AutomataBankMultitouch.eventType.End) {
					// The drop is tested at the touch's current position.
					DropArea da = this.icon.dropArea.drop(this.parent.touches[touchNumber].pos);
					// cancel(false) resets the icon and notifies the parent without an area.
					if(da == null) this.cancel(false);
					else {
						this.icon.pressed = false;
						this.icon.texture.texture = this.icon.normal;
						this.isEnded = true;
						this.icon.deactivate();
						this.icon.partiallyActive = false;
						this.icon.parent.doAction(new DraggableIcon.DragAction(this.icon, da));
					}
			} else if(this.parent.lastEvent == AutomataBankMultitouch.eventType.Cancel) {
				this.cancel();
			}
		}

		/// <summary>
		/// Every cancel, forced or not, resets the icon and sends the parent a DragAction with a
		/// null area; it returns the base result.
		/// </summary>
		public override bool cancel(bool force = false) {
			bool c = base.cancel(force);
			this.icon.pressed = false;
			this.icon.texture.texture = this.icon.normal;
			this.icon.deactivate();
			this.icon.partiallyActive = false;
			this.icon.parent.doAction(new DraggableIcon.DragAction(this.icon));

			return c;
		}

		/// <summary>
		/// listenEvent is also hooked to EventDelegatePartialBackground, and unregister removes
		/// that hook too.
		/// </summary>
		public override void register(AutomataBankMultitouch multitouch) {
			base.register(multitouch);
			this.parent.EventDelegatePartialBackground += this.listenEvent;
		}

		public override void unregister() {
			base.unregister();
			this.parent.EventDelegatePartialBackground -= this.listenEvent;
		}
	}
}
