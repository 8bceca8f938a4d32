/*
 * Runs a panel of draggable icons, its input banks and the current selection. Awake can scale icon
 * sizes to the screen, then builds a multitouch bank from the basic touch and event banks. Update
 * hides the draggable automaton once it has been idle for the configured delay. doAction turns
 * drag results into selection changes. MultitouchEvent holds the state flags of one gesture, which
 * the bank drives.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(AutomataBankBasicTouches), typeof(AutomataBankBasicEvents), typeof(DraggableInputStateMachine))]
public class IconPannel : MonoBehaviour {
	[HideInInspector]
	public DraggableInputStateMachine sm;
	public float IconSizeX;
	public float IconSizeY;
	[HideInInspector]
	public AutomataBankBasicTouches inputBank;
	[HideInInspector]
	public AutomataBankBasicEvents basicBank;
	[HideInInspector]
	public AutomataBankMultitouch multiTouchBank;
	[HideInInspector]
	public ArrayList banks;
	public float hiddenTime;
	public float hiddenTimeAfterAction;
	public Icon selectedIcon;
	[HideInInspector]
	public bool afterAction;
	protected float timeStart;
	public bool resizeDimensions;
	public Vector2 baseResolution;
	public Vector2 minSize;
	public Vector2 maxSize;
	
	protected void Awake() {
		sm=GetComponent<DraggableInputStateMachine>();
		if (resizeDimensions) {
			// Scales by the tighter screen axis. For example, a 1280x720 base on a 1920x1200
			// screen gives min(1.5, 1.667) = 1.5, so a 64-pixel icon becomes 96 before clamping
			// and rounding.
			float scale=Mathf.Min(Screen.width/baseResolution.x,Screen.height/baseResolution.y);
			IconSizeX=Mathf.Round(Mathf.Clamp(scale*IconSizeX,minSize.x,maxSize.x));
			IconSizeY=Mathf.Round(Mathf.Clamp(scale*IconSizeY,minSize.y,maxSize.y));
			sm.leftSpace*=scale;
		}
		Input.multiTouchEnabled=true;
		inputBank=GetComponent<AutomataBankBasicTouches>();
		basicBank=GetComponent<AutomataBankBasicEvents>();
		multiTouchBank=new AutomataBankMultitouch(inputBank,basicBank,true);
		timeStart=Time.time;
		afterAction=false;
	}
	
	protected void Start() {
		if (selectedIcon!=null) {
			changeSelection(selectedIcon);
			selectedIcon.doAction(new Icon.FirstSelectionAction(selectedIcon));
		}
	}
	
	protected void Update() {
		DraggableInputStateMachine.DraggableInputAutomata.Draggable st=sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Draggable;
		// Any state other than Draggable, a running icon action, or an icon that is partly pressed
		// restarts the idle timer. A negative delay never hides.
		if (st==null || sm.iconAction) {
			timeStart=Time.time;
			return;
		}
		foreach (Icon icon in sm.icons) {
			if (icon.partiallyActive) {
				timeStart=Time.time;
				return;
			}
		}
		float time=hiddenTime;
		if (afterAction)
			time=hiddenTimeAfterAction;
		if (time>=0 && Time.time-timeStart>=time) {
			st.hideAct();
			afterAction=false;
		}
	}
	
	/// <summary>
	/// A drag that landed on an area selects the dragged icon and switches to the after-action
	/// delay. A drag without an area re-marks the current selection and dims it to 0.2. Other
	/// actions are ignored.
	/// </summary>
	public void doAction(Icon.Action action) {
		DraggableIcon.DragAction dragAction=action as DraggableIcon.DragAction;
		if (dragAction!=null) {
			if (dragAction.area!=null) {
				afterAction=true;
				changeSelection(dragAction.icon);
			} else if (selectedIcon!=null) {
				selectedIcon.selectIcon();
				selectedIcon.setTransparency(0.2f,0f,true);
			}
		}
	}
	
	public bool isEnabled() {
		return multiTouchBank.isEnabled();
	}
	
	public virtual void enable(bool e) {
		multiTouchBank.enable(e);
	}
	
	public void disable() {
		multiTouchBank.disable();
	}
	
	/// <summary>
	/// The old selection returns to full opacity unless another active sibling, other than the old
	/// and new icons, exists. The new icon is dimmed and, if it was enabled, disabled while the old
	/// one is re-enabled, so the selected icon takes no input. Passing null just clears the
	/// selection.
	/// </summary>
	public void changeSelection(Icon icon) {
		if (selectedIcon!=null) {
			selectedIcon.exitAction();
			selectedIcon.deselectIcon();
			bool restore=true;
			foreach (Transform child in selectedIcon.transform.parent) {
				Icon other=child.GetComponent<Icon>();
				if (other!=null && other.isActive() && other!=selectedIcon && other!=icon) {
					restore=false;
					break;
				}
			}
			if (restore)
				selectedIcon.setTransparency(1f,0f,true);
		}
		if (icon!=null) {
			icon.setTransparency(0.2f,0f,true);
			if (icon.isEnabled()) {
				icon.disable();
				if (selectedIcon!=null)
					selectedIcon.enable();
			}
			icon.selectIcon();
		}
		selectedIcon=icon;
	}
	
	/// <summary>
	/// Gives the share n/iconsPerColumn of the column length, scaled by this transform; for
	/// example, 3 of 6 icons on a 0.8 column at scale 1 gives 0.4.
	/// </summary>
	public float DraggableSize(int n) {
		sm=GetComponent<DraggableInputStateMachine>();
		float scale=sm.horizontal?transform.lossyScale.x:transform.lossyScale.y;
		return (float)n/(float)sm.iconsPerColumn*sm.lenghtColumn*scale;
	}
	
	public float SeparatorSpace() {
		sm=GetComponent<DraggableInputStateMachine>();
		float iconSize=sm.horizontal?IconSizeX:IconSizeY;
		float screenSize=sm.horizontal?Screen.width:Screen.height;
		float scale=sm.horizontal?transform.lossyScale.x:transform.lossyScale.y;
		// One column slot minus one icon's length, both as screen fractions. For example, 0.8/4 =
		// 0.2 minus 96/1920 = 0.05 leaves 0.15.
		return (sm.lenghtColumn/sm.iconsPerColumn-iconSize/screenSize)*scale;
	}
}

public class MultitouchEvent {
	public bool isActive;
	public bool isEnded=false;
	public bool maybeEndedPermanent=false;
	public bool maybeEndedEvent;
	public bool isCancelled;
	public bool maybeCancelPermanent;
	public bool maybeCancelEvent;
	public bool isActivable;
	public bool shouldBeActive=false;
	public bool isConfirmed;
	public bool completeRelease;
	public bool endEvent=false;
	public bool maybeActive;
	protected bool enabled;
	public float priority;
	
	
	protected AutomataBankMultitouch parent;
	public MultitouchEvent(bool enable=true, float pr=0) {
		enabled=enable;
		completeRelease=false;
		endEvent=false;
		priority=pr;
		resetState();
	}
	
	public bool isEnabled() {
		return enabled;
	}
	
	public virtual void enable(bool e=true) {
		enabled=e;
	}
	
	public void disable() {
		enable(false);
	}
	
	/// <summary>
	/// resetState clears every state flag. exitOtherState leaves isActivable, shouldBeActive and
	/// maybeActive untouched. Each then calls its own overridable hook.
	/// </summary>
	public void resetState() {
		isActive=false;
		isEnded=false; maybeEndedPermanent = false; maybeEndedEvent=false;
		isCancelled=false; maybeCancelPermanent = false; maybeCancelEvent=false;
		isActivable=false;
		shouldBeActive=false;
		isConfirmed=false;
		maybeActive=false;
		OnResetEvent();
	}

	public void exitOtherState() {
		isActive=false;
		isEnded=false; maybeEndedPermanent = false; maybeEndedEvent=false;
		isCancelled=false; maybeCancelPermanent = false; maybeCancelEvent=false;
		isConfirmed=false;
		OnExitOtherState();
	}

	protected virtual void OnResetEvent() {
	}

	protected virtual void OnExitOtherState() {
	}
	
	public virtual void register(AutomataBankMultitouch multitouch) {
		parent=multitouch;
	}
	
	public virtual void unregister() {
	}
	
	public virtual void listenEvent(int? i) {
	}
	
	public virtual void listenEventActive(int? n){
	}
	
	/// <summary>
	/// The base version always succeeds and only marks the event as cancelled.
	/// </summary>
	public virtual bool cancel(bool force = false) {
		isCancelled=true;
		return true;
	}
	
	public virtual bool isCancellationForceable() {
		return true;
	}
}
