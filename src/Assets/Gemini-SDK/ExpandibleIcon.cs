/*
 * Makes an icon that opens or closes a column of child icons when tapped. Its nested event watches
 * the multitouch bank: a single touch that starts near the icon and drags less than 20 pixels
 * marks the icon as a candidate. On release, that touch toggles activation, and activation also
 * sets the expanded flag. Update keeps the child column's automaton shown or hidden to match
 * expanded. refreshSize derives the column's spacing from the enclosing panel.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (DraggableInputStateMachine))]
public class ExpandibleIcon : Icon {
	
	public class EIMultitouchEvent : MultitouchEvent {
		protected ExpandibleIcon icon;
		protected  bool correctTouch;
		protected int touchNumber;
		
		
		public EIMultitouchEvent(ExpandibleIcon ei) : base(true, 1) {
			icon=ei;
			correctTouch=true;
		}
		
		/// <summary>
		/// correctTouch latches false as soon as any disqualifying condition is seen. It resets
		/// only once no touches remain, so a gesture that went wrong stays rejected until the
		/// screen is clear.
		/// </summary>
		public override void listenEvent(int? i) {
			if (parent.touchCount==0) {
				correctTouch=true;
			}
			if (!isEnabled() || isActive) {
				correctTouch=false;
			}
			if (parent.touchCount>1){
				correctTouch=false;
			}
			if (!completeRelease) {
				correctTouch=false;
			}
			if (parent.touchCount==1 && correctTouch) {
				if (parent.lastEvent==AutomataBankMultitouch.eventType.End 
				    || parent.lastEvent==AutomataBankMultitouch.eventType.Cancel) {
					return;
				}
				// With exactly one touch present, the loop leaves infoTouch and touchNumber set to
				// that touch.
				AutomataBankMultitouch.InfoTouch infoTouch = default(AutomataBankMultitouch.InfoTouch);
				foreach (var touch in parent.touches) {
					infoTouch=touch.Value;
					touchNumber=touch.Key;
				}
				
				// The icon's position is its centre in screen fractions, so subtracting half the
				// lossy scale gives its lower-left corner. The rectangle is then built in pixels
				// with its left and bottom edges pushed out by 20.
				float x=icon.transform.position.x-icon.transform.lossyScale.x/2;
				float y=icon.transform.position.y-icon.transform.lossyScale.y/2;
				float w= icon.transform.lossyScale.x;
				float h= icon.transform.lossyScale.y;
				Rect iconPos = new Rect(x*Screen.width-20f,y*Screen.height-20f,w*Screen.width+20f,h*Screen.height+20f);
				
				// 400 is 20 pixels squared: a touch that has moved more than 20 pixels counts as a
				// drag and stays rejected.
				if (infoTouch.totalDrag.sqrMagnitude>400){
					correctTouch=false;
					return;
				}
				
				if (!iconPos.Contains(infoTouch.start)) {
					return;
				}
				
				shouldBeActive=true;
				icon.partiallyActive=true;
			}
		}
		
		/// <summary>
		/// On its first call, the active handler shows the opposite texture as feedback. On End
		/// with the same single touch, it toggles activation. A second touch, a lost touch, a long
		/// drag or a Cancel cancels instead. Being disabled mid-gesture still toggles activation
		/// before cancelling.
		/// </summary>
		public override void listenEventActive(int? i) {
			if (!isEnabled()) {
				icon.activate(!icon.isActive());
				cancel();
				return;
			}
			if (!isConfirmed) {
				isConfirmed=true;
				icon.texture.texture=icon.isActive()? icon.normal : icon.touched;
			}
			int nTouches = parent.touchCount;
			
			// On End or Cancel, one is added back so that the touch which just finished still
			// counts as the single touch.
			if (parent.lastEvent==AutomataBankMultitouch.eventType.End 
			    || parent.lastEvent==AutomataBankMultitouch.eventType.Cancel)
				nTouches++;
			
			if (nTouches!=1) {
				cancel();
				return;
			}

			AutomataBankMultitouch.InfoTouch multitouch;
			try {
				multitouch = parent.touches[touchNumber];
			} catch (System.Collections.Generic.KeyNotFoundException) {
				cancel();
				return;
			}
			
			if (multitouch.totalDrag.sqrMagnitude>400){
				cancel();
				return;
			}
			
			if (parent.lastEvent==AutomataBankMultitouch.eventType.End) {
				icon.activate(!icon.isActive());
				isEnded=true;
				icon.partiallyActive=false;
				return;
			}
			
			if (parent.lastEvent==AutomataBankMultitouch.eventType.Cancel) {
				cancel();
				return;
			}
		}
		
		/// <summary>
		/// Restores the texture that matches the current activation and clears partiallyActive,
		/// which lets the panel's hide timer run again.
		/// </summary>
		public override bool cancel(bool force = false) {
			bool ret=base.cancel(force);
			icon.texture.texture=icon.isActive()? icon.touched : icon.normal;
			icon.partiallyActive=false;
			return ret;
		}
		
		public override void register(AutomataBankMultitouch multitouch) {
			base.register(multitouch);
			parent.EventDelegatePartialBackground+=listenEvent;
			
			DraggableInputStateMachine sm=icon.GetComponent<DraggableInputStateMachine>();
			foreach (Icon ico in sm.icons) {
				ico.setSize(new Vector2(1f,1f));
			}
			
		}
		
		public override void unregister() {
			base.unregister();
			parent.EventDelegatePartialBackground-=listenEvent;
		}
	}
	
	public class CloseAction : Icon.Action {
		public CloseAction(Icon icon) : base(icon) {}
	}
	
	protected EIMultitouchEvent evt;
	protected bool expanded;
	protected DraggableInputStateMachine sm;
	
	
	public ExpandibleIcon() : base() {
		base_evt=evt=new EIMultitouchEvent(this);
	}
	
	protected void Awake(){
		base.Awake();
		expanded=false;
		texture.texture=normal;
		setSize(normal.width,normal.height);
	}

	public bool isExpanded() {
		return expanded;
	}
	
	public virtual void expand(bool exp=true) {
		expanded=exp;
	}
	
	public void contract() {
		expand(false);
	}
	
	public override void activate(bool b=true) {
		base.activate(b);
		expand(b);
		texture.texture=!b?normal:touched;
	}
	
	/// <summary>
	/// Counts the direct children that carry an Icon as iconsPerColumn, then lays out spacing from
	/// the panel. When the column runs the other way from the panel, mult converts between width
	/// and height fractions; for example, a horizontal column in a vertical panel on a 1920x1080
	/// screen uses 1080/1920 = 0.5625.
	/// </summary>
	protected void refreshSize(){
		sm=GetComponent<DraggableInputStateMachine>();
		sm.iconsPerColumn=0;
		foreach (Component c in transform) {
			if (c.GetComponent<Icon>()!=null)
				sm.iconsPerColumn++;
		}
		
		IconPannel pannel=DraggableInputStateMachine.getPannel(sm.transform);
		DraggableInputStateMachine pannelSm=pannel.GetComponent<DraggableInputStateMachine>();
		float mult=1;
		
		if (pannelSm.horizontal!=sm.horizontal) {
			mult=(float)Screen.width/(float)Screen.height;
			if (sm.horizontal)
				mult=1/mult;
		}
		
		float siSize=sm.horizontal?pannel.IconSizeX:pannel.IconSizeY;
		float scSize=sm.horizontal?Screen.width:Screen.height;
		sm.leftSpace=0;
		sm.horizontalInnerSpace=0;
		sm.initialSpace=(pannel.SeparatorSpace()*mult+siSize/scSize)/2;
		sm.lenghtColumn=pannel.DraggableSize(sm.iconsPerColumn)*mult;
	}
	
	public override void setSize (float x, float y){
		base.setSize(x,y);
		refreshSize();
	}
	
	public override void setSize (Vector2 vector){
		base.setSize(vector);
		refreshSize();
	}
	
	/// <summary>
	/// sm is first set by refreshSize, which Awake reaches through setSize, so it is ready before
	/// this runs.
	/// </summary>
	protected new void Update() {
		base.Update();
		
		Type automataState=sm.automata.currentState.GetType();
		if (automataState==typeof(DraggableInputStateMachine.DraggableInputAutomata.Hidden)) {
			if (expanded) {
				DraggableInputStateMachine.DraggableInputAutomata.Hidden st=sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Hidden;
				st.show();
			}
		}else if (automataState==typeof(DraggableInputStateMachine.DraggableInputAutomata.Draggable)) {
			if (!expanded) {
				DraggableInputStateMachine.DraggableInputAutomata.Draggable st=sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Draggable;
				st.hideAct();
			}
		}
	}
	
	public override void close () {
		IconPannel pannel=DraggableInputStateMachine.getPannel(sm.transform);
		pannel.doAction(new CloseAction(this));
		deactivate();
	}
}
