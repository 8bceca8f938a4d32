/*
 * Builds a panel of child icons that slides into view after a quick single-finger swipe starting
 * inside a screen area, and slides back out after the opposite swipe. Start collects and sorts the
 * child Icon components and registers them with the owning IconPannel. It then creates a
 * DraggableInputAutomata whose states cycle Hidden, Show, Draggable, Hide and back to Hidden, with
 * Cancel looping into Draggable, to drive the animation and the enabling of icons. Icon actions
 * arrive through doAction: activations dim and disable the other icons, and drag actions go to the
 * Draggable state only while it is current. The skipActivations flag is true in every state but
 * Draggable, so activations are ignored while icons are hidden or moving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class DraggableInputStateMachine : MonoBehaviour, Icon.IAction
{
    public DraggableInputAutomata automata;
    
    /// <summary>
    /// Fractions of the screen, not pixels: DragScreen multiplies x and width by Screen.width and y
    /// and height by Screen.height, so x = 0.8 on a 1000 pixel wide screen starts at pixel 800.
    /// </summary>
    public Rect area;
    
    /// <summary>
    /// Used as a divisor in moveIcons, both in integer division and modulo, so it must be positive;
    /// zero throws DivideByZeroException when icons are laid out.
    /// </summary>
    public int iconsPerColumn;
    public float leftSpace;
    public float horizontalInnerSpace;
    
    public float lenghtColumn;
    public float initialSpace;
    public float extraStartSpace;

    public bool horizontal;
    public bool inverseDirection;
    
    [HideInInspector]
    public List<Icon> icons;
    
    /// <summary>
    /// Icons are ordered by GameObject name, and that order decides both their slot in the layout
    /// and their draw order.
    /// </summary>
    private int sortIcons(Icon x, Icon y)
    {
        return x.name.CompareTo(y.name);
    }
    
    public delegate void normalEvent();

    /// <summary>
    /// Invoked when the opening swipe is recognised; exited is invoked when the hide animation ends
    /// and also when an icon is dropped on an area.
    /// </summary>
    public normalEvent entered;
    public normalEvent exited;

    public bool draggable = false;
    
    protected bool skipActivations;
    
    protected IconPannel pannel;
    
    /// <summary>
    /// Walks up the hierarchy from tr, including tr itself, and returns the first IconPannel found,
    /// or null at the root; Start dereferences the result, so the object needs such an ancestor.
    /// </summary>
    static public IconPannel getPannel(Transform tr)
    {
        IconPannel iconPannel = tr.GetComponent<IconPannel>();
        if (iconPannel != null)
            return iconPannel;
        Transform parent = tr.parent;
        if (parent == null)
            return null;
        return getPannel(parent);
    }

    /// <summary>
    /// Expected swipe direction for opening: right when horizontal, down (-Vector2.up) otherwise,
    /// negated when inverseDirection is set.
    /// </summary>
    protected Vector2 direction;
    
    public bool reverseShow = false;
    public bool overrideStartingPosition = false;
    public float startingPosition = 0f;
    public float startingOrder = 0;
    
    [HideInInspector]
    public bool iconAction = false;

    void Start()
    {
        pannel = getPannel(transform);

        direction = horizontal ? Vector2.right : -Vector2.up;

        if (inverseDirection)
        {
            direction = -direction;
        }

        // Set before icons are registered, so activation events raised during setup are ignored
        // until the Draggable state clears it.
        skipActivations = true;
        foreach (Transform t in transform)
        {
            Icon icon = t.GetComponent<Icon>();
            if (icon != null)
                icons.Add(icon);
        }
        icons.Sort(sortIcons);
        float order = startingOrder;
        // Each icon gets a successive draw order: startingOrder 0 with three icons gives 0, -1,
        // -2, or 0, 1, 2 when reverseShow is set.
        foreach (Icon icon in icons)
        {
            pannel.multiTouchBank.register(icon.getEvent());
            icon.setSize(pannel.IconSizeX, pannel.IconSizeY);
            icon.setOrder(order);
            if (reverseShow)
                order++;
            else
                order--;
        }
        // Created only after the icon list is filled, because the states read parent.icons and
        // OnCreate registers the swipe events with the panel.
        automata = new DraggableInputAutomata(pannel.banks, this);
        automata.Create();
        automata.Play();

        iconAction = false;
    }

    /// <summary>
    /// Every action is first forwarded to the panel. The type checks use exact type equality, so
    /// subclasses of the handled action types fall through both branches.
    /// </summary>
    void Icon.IAction.doAction(Icon.Action act)
    {
        pannel.doAction(act);

        System.Type type = act.GetType();
        if (type == typeof(Icon.ActiveAction))
        {
            if (skipActivations)
                return;
            Icon.ActiveAction actActive = act as Icon.ActiveAction;
            if (actActive.active)
            {
                iconAction = true;
                foreach (Icon icon in icons)
                {
                    if (icon != actActive.icon)
                    {
                        icon.deactivate();
                        icon.disable();
                        // The second transparency argument scales with the icon's current
                        // transparency: 0.8 gives 0.2 * 0.8 / 0.8 = 0.2, and 0.4 gives 0.1.
                        float y = 0.2f;
                        y *= icon.transparency() / 0.8f;
                        icon.setTransparency(0.2f, y);
                    }
                }
            }
            else
            {
                foreach (Icon icon in icons)
                {
                    // Selected icons are left disabled when the activation ends.
                    if (icon != actActive.icon && !icon.isSelected())
                    {
                        icon.enable();
                        float y = 0.2f;
                        y *= icon.transparency() / 0.8f;
                        icon.setTransparency(1f, y);
                    }
                }
                iconAction = false;
            }
        }
        else
            if (type == typeof(DraggableIcon.DragAction))
        {
            // Drag actions are dropped unless the automaton is in the Draggable state, for example
            // while icons are still sliding in.
            DraggableInputAutomata.Draggable state = automata.currentState as DraggableInputAutomata.Draggable;
            if (state == null)
                return;
            state.doAction(act);
        }
    }

    public class DraggableInputAutomata : Automata
    {
        public DraggableInputStateMachine parent;

        public Hidden hidden;
        public Show show;
        public Hide hide;
        public Draggable draggable;
        public Cancel cancel;
        
        public DraggableInputAutomata(ArrayList banks, DraggableInputStateMachine p) : base(banks)
        {
            parent = p;
        }

        /// <summary>
        /// Creates every state and wires the fixed transitions. Draggable keeps three targets
        /// because it can close, hide or cancel a single drag.
        /// </summary>
        public override void OnCreate()
        {
            hidden = new Hidden(this);
            show = new Show(this);
            hide = new Hide(this);
            draggable = new Draggable(this);
            cancel = new Cancel(this);

            hidden.next = show;
            show.next = draggable;
            hide.next = hidden;
            cancel.next = draggable;
            draggable.hidden = hidden;
            draggable.hide = hide;
            draggable.cancel = cancel;

            addState(hidden);
            addState(show);
            addState(hide);
            addState(cancel);
            addState(draggable);

            // The open and close swipes are registered with the multitouch bank only when the
            // parent's draggable flag is set.
            if (parent.draggable)
            {
                parent.pannel.multiTouchBank.register(hidden.evt);
                parent.pannel.multiTouchBank.register(draggable.evt);
            }

            initialState = hidden;
        }

        /// <summary>
        /// Recognises a quick one-finger swipe along a direction and calls its delegate once the
        /// swipe is confirmed.
        /// </summary>
        public class DragScreen : MultitouchEvent
        {
            public delegate void actType();

            private Vector2 direction;

            private actType act;
            
            private Rect area;
            private Rect targetArea;
            
            private bool correctTouchNumber;

            private DraggableInputStateMachine sm;

            public DragScreen(actType actDelegate, DraggableInputStateMachine p, bool swap = false)
                : base(true, 0.5f)
            {
                sm = p;
                act = actDelegate;
                direction = sm.direction;
                correctTouchNumber = true;
                area = new Rect(Screen.width * sm.area.x, Screen.height * sm.area.y, Screen.width * sm.area.width, Screen.height * sm.area.height);
                targetArea = area;
                // With swap the expected direction is reversed, which is how the Draggable state's
                // closing swipe differs from Hidden's opening swipe.
                if (swap)
                {
                    Rect auxiliar = area;
                    area = targetArea;
                    targetArea = auxiliar;
                    direction = -direction;
                }
                endEvent = true;
            }
            /// <summary>
            /// correctTouchNumber acts as a latch: a second finger or an incomplete release clears
            /// it, and only a return to zero touches sets it again. A single touch whose start lies
            /// inside area then activates the event.
            /// </summary>
            public override void listenEvent(int? i)
            {
                if (parent.touchCount == 0)
                {
                    correctTouchNumber = true;
                }
                if (parent.touchCount > 1)
                {
                    correctTouchNumber = false;
                }
                if (!parent.completeRelease)
                {
                    correctTouchNumber = false;
                }
                if (parent.touchCount == 1 && correctTouchNumber)
                {
                    AutomataBankMultitouch.InfoTouch touch = new AutomataBankMultitouch.InfoTouch();
                    // Keeps the last entry of the touches collection; with exactly one touch that
                    // is the only one.
                    foreach (var s in parent.touches)
                    {
                        touch = s.Value;
                    }
                    Vector2 start = touch.start;
                    if (!area.Contains(start))
                    {
                        return;
                    }
                    shouldBeActive = true;
                }
            }
            /// <summary>
            /// Runs on each touch update while active and cancels at the first rule broken. Example
            /// with direction right: a drag of (10, 3) normalises to about (0.958, 0.287), whose
            /// dot product 0.958 is at least 0.8, and its squared length 109 reaches 64, so it
            /// fires before release if the touch lies in targetArea.
            /// </summary>
            public override void listenEventActive(int? i)
            {
                if (parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                {
                    cancel();
                    return;
                }
                int touchCount = parent.touchCount;
                // On an End event the ending touch is no longer counted, so one is added back to
                // still require exactly one finger.
                if (parent.lastEvent == AutomataBankMultitouch.eventType.End)
                    touchCount++;
                if (touchCount != 1)
                {
                    cancel();
                    return;
                }
                AutomataBankMultitouch.InfoTouch touch = new AutomataBankMultitouch.InfoTouch();
                foreach (var s in parent.touches)
                {
                    touch = s.Value;
                }
                if (touch.totalDeltaTime > 0.1f)
                {
                    cancel();
                    return;
                }
                Vector2 normalized = touch.totalDrag.normalized;
                float dot = Vector2.Dot(normalized, direction);
                // Once the drag is longer than 2 units, it must stay within about 36.9 degrees of
                // the direction (cosine 0.8).
                if (touch.totalDrag.sqrMagnitude > 4f && dot < 0.8)
                {
                    cancel();
                    return;
                }
                // Before release the swipe waits for 8 units of drag. At release a drag under 2
                // units counts as a tap and cancels.
                if (parent.lastEvent != AutomataBankMultitouch.eventType.End)
                {
                    if (touch.totalDrag.sqrMagnitude < 8 * 8)
                        return;
                } else if (touch.totalDrag.sqrMagnitude < 2f * 2f)
                {
                    cancel();
                    return;
                }
                Vector2 position = touch.pos;
                if (!targetArea.Contains(position))
                {
                    cancel();
                    return;
                }
                isEnded = true;
                isConfirmed = true;
                act();
            }

            public override bool cancel(bool force = false)
            {
                bool result = base.cancel(force);
                return result;
            }
        }

        /// <summary>
        /// Resting state: icons are hidden, disabled and deactivated, and the opening swipe is
        /// listened for only while this state is current.
        /// </summary>
        public class Hidden : AutomataState
        {
            public Show next;

            public DragScreen evt;
            public Hidden(DraggableInputAutomata automata)
                : base(automata)
            {
                DraggableInputAutomata am = automata;
                evt = new DragScreen(show, am.parent);
            }
            
            protected override void OnEnter()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                foreach (Icon icon in am.parent.icons)
                {
                    icon.deactivate();
                }
                am.showIcons(false);
                am.enableIcons(false);
                evt.enable(true);
            }
            protected override void OnExit()
            {
                evt.disable();
            }
            
            /// <summary>
            /// Callback of the opening swipe: runs entered and then starts the slide-in.
            /// </summary>
            public void show()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                if (am.parent.entered != null)
                    am.parent.entered();
                automata.setState(next);
            }
        }
        /// <summary>
        /// Slides the icons in over 0.2 seconds, driven by the panel's basic bank update delegate.
        /// The delegate is subscribed on entry and removed on exit.
        /// </summary>
        public class Show : AutomataState
        {
            public Draggable next;
            
            private DraggableInputAutomata am;
            public Show(DraggableInputAutomata automata) : base(automata)
            {
                am = automata;
            }
            
            private float time;
            protected override void OnEnter()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                foreach (Icon icon in am.parent.icons)
                {
                    icon.deactivate();
                }
                // Places the icons at their hidden positions before making them visible, so they
                // appear at the start of the slide.
                am.moveIcons(0f);
                am.showIcons(true);
                time = Time.time;
                am.parent.pannel.basicBank.updateDelegate += update;
            }
            protected override void OnExit()
            {
                am.parent.pannel.basicBank.updateDelegate -= update;
            }

            
            protected void update()
            {
                // Elapsed seconds times 5, so t reaches 1 after 0.2 seconds; moveIcons then snaps
                // to the final layout and the state moves to Draggable.
                float t = (Time.time - time) * 5;
                am.moveIcons(t);
                if (t >= 1f)
                {
                    automata.setState(next);
                }
            }
        }
        /// <summary>
        /// Reverse of Show: moves icons from the layout back to the hidden position over 0.2
        /// seconds, then switches to Hidden and runs exited after the switch.
        /// </summary>
        public class Hide : AutomataState
        {
            public Hidden next;
            private DraggableInputAutomata am;

            public Hide(DraggableInputAutomata automata)
                : base(automata)
            {
                am = automata;
            }

            private float time;
            protected override void OnEnter()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                time = Time.time;
                am.parent.pannel.basicBank.updateDelegate += update;
            }
            protected override void OnExit()
            {
                am.parent.pannel.basicBank.updateDelegate -= update;
                am.showIcons(false);
            }


            protected void update()
            {
                float t = (Time.time - time) * 5;
                // Goes from 1 down to 0 or below; moveIcons clamps negative values to the hidden
                // position.
                float tInverse = 1f - t;
                am.moveIcons(tInverse);
                if (tInverse <= 0f)
                {
                    automata.setState(next);
                    if (am.parent.exited != null)
                        am.parent.exited();
                }
            }
        }

        /// <summary>
        /// Easing hook, identity here; moveIcons clamps its result to the range 0 to 1.
        /// </summary>
        protected virtual float accelerationFunction(float t)
        {
            return t;
        }
        /// <summary>
        /// Lays out icons in columns of iconsPerColumn: index 4 with iconsPerColumn 3 gives row 1,
        /// column 1. Each icon is interpolated between a hidden position just past the screen edge
        /// and its layout position. Positions are computed as if the panel were vertical and
        /// swapped for horizontal panels.
        /// </summary>
        protected void moveIcons(float t)
        {
            float modifiedT = accelerationFunction(t);
            if (modifiedT < 0f)
                modifiedT = 0f;
            if (modifiedT > 1f)
                modifiedT = 1f;
            for (int index = 0; index < parent.icons.Count; ++index)
            {
                int row = index / parent.iconsPerColumn;
                int column = index % parent.iconsPerColumn;
                // Ratio of lossy to local scale along the layout axis, which is the scale added by
                // the icon's ancestors. Offsets are divided by it so they stay in screen
                // fractions.
                float iconScale = parent.horizontal ? parent.icons[index].transform.lossyScale.x : parent.icons[index].transform.lossyScale.y;
                iconScale /= parent.horizontal ? parent.icons[index].transform.localScale.x : parent.icons[index].transform.localScale.y;
                float horizontalPos = parent.leftSpace + parent.horizontalInnerSpace * row;
                // Example: column 1 of 3, lenghtColumn 0.6, initialSpace 0.1 and iconScale 1 give
                // 1 - (1.5 / 3) * 0.6 - 0.1 = 0.6.
                float verticalPosNormal = 1f - (0.5f + column) / parent.iconsPerColumn * parent.lenghtColumn / iconScale - parent.initialSpace / iconScale;
                if (parent.inverseDirection)
				{
					verticalPosNormal = 1.0f - verticalPosNormal;
				}

                // Tested on the raw t, not the eased value: at the end of the slide the final
                // layout becomes the icon's start position, and the icon repositions there.
                if (t >= 1f)
                {
                    if (parent.horizontal)
                    {
                        parent.icons[index].startX = verticalPosNormal;
                        parent.icons[index].startY = horizontalPos;
                    }
                    else
                    {

                        parent.icons[index].startX = horizontalPos;
                        parent.icons[index].startY = verticalPosNormal;
                    }
                    
                    parent.icons[index].reposition();
                    continue;
                }
                
                float verticalPosHide;
                if (parent.overrideStartingPosition)
                {
                    verticalPosHide = parent.startingPosition;
                }
                else
                {
                    float sizeNormal;
                    if (parent.horizontal)
                    {
                        float width = parent.icons[index].getWidth();
                        sizeNormal = (width / 2f) / (float)Screen.width;
                    }
                    else
                    {
                        float height = parent.icons[index].getHeight();
                        sizeNormal = (height / 2f) / (float)Screen.height;
                    }
                    sizeNormal /= iconScale;
                    // Hidden position is one screen length plus half the icon's size in screen
                    // fractions, plus extraStartSpace and minus initialSpace, so the icon starts
                    // fully beyond the far edge. inverseDirection mirrors this beyond the near
                    // edge.
                    verticalPosHide = 1f + sizeNormal + (parent.extraStartSpace) / iconScale - parent.initialSpace / iconScale;
                    if (parent.inverseDirection)
				    {
					    verticalPosHide = -sizeNormal - (parent.extraStartSpace) / iconScale + parent.initialSpace / iconScale;
				    }
                }

                Vector2 iconPosHide = new Vector2(horizontalPos, verticalPosHide);
                Vector2 iconPosNormal = new Vector2(horizontalPos, verticalPosNormal);

                // Linear blend: modifiedT 0 gives the hidden position and 1 gives the layout
                // position.
                Vector2 iconPos = iconPosHide * (1f - modifiedT) + iconPosNormal * modifiedT;
                if (parent.horizontal)
                {
                    float tt = iconPos.x;
                    iconPos.x = iconPos.y;
                    iconPos.y = tt;
                }
                
                parent.icons[index].setPosition(iconPos.x, iconPos.y);
            }
        }


        /// <summary>
        /// Enabling leaves selected icons disabled and enables the rest; disabling applies
        /// enable(false) to every icon.
        /// </summary>
        private void enableIcons(bool enable)
        {
            foreach (Icon icon in parent.icons)
            {
                if (!icon.isSelected() || !enable)
                    icon.enable(enable);
                else
                    icon.disable();
            }
        }
        private void showIcons(bool show)
        {
            foreach (Icon icon in parent.icons)
            {
                icon.show(show);
            }
        }


        /// <summary>
        /// Interactive state: icons are enabled and activations are handled, while the reversed
        /// swipe listens for closing. Drags dropped outside any area go through Cancel, which
        /// returns here.
        /// </summary>
        public class Draggable : AutomataState
        {
            public Hidden hidden;
            public Hide hide;
            public Cancel cancel;

            public DragScreen evt;
            public Draggable(DraggableInputAutomata automata)
                : base(automata)
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                evt = new DragScreen(hideAct, am.parent, true);
            }

            protected override void OnEnter()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                am.parent.iconAction = false;
                am.enableIcons(true);
                evt.enable(true);
                foreach (Icon icon in am.parent.icons)
                {
                    icon.deactivate();
                }
                am.parent.skipActivations = false;
            }

            protected override void OnExit()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                evt.disable();
                // Restores the flag Start set, so activations are ignored again outside this
                // state.
                am.parent.skipActivations = true;
                am.enableIcons(false);
            }
            /// <summary>
            /// Callback of the closing swipe: closes every icon before the hide animation starts.
            /// </summary>
            public void hideAct()
            {
                DraggableInputAutomata am = automata as DraggableInputAutomata;
                foreach (Icon icon in am.parent.icons)
                {
                    icon.close();
                }
                automata.setState(hide);
            }
            
            public void doAction(Icon.Action act)
            {
                System.Type type = act.GetType();
                DraggableInputAutomata dAutomata = automata as DraggableInputAutomata;
                if (type == typeof(DraggableIcon.DragAction))
                {
                    DraggableIcon.DragAction dact = act as DraggableIcon.DragAction;
                    if (dact == null)
                        return;
                    // A drop on an area keeps this state: exited runs, the icon returns to its
                    // slot, an ExpandibleIcon parent is deactivated, and the action goes back to
                    // the icon. Without an area, the icon is handed to Cancel.
                    if (dact.area != null)
                    {
                        if (dAutomata.parent.exited != null)
                            dAutomata.parent.exited();
                        dact.icon.reposition();
                        ExpandibleIcon parent = dact.icon.transform.parent.GetComponent<ExpandibleIcon>();
                        if (parent != null)
                        {
                            parent.deactivate();
                        }
                        dact.icon.doAction(dact);
                    }
                    else
                    {
                        cancel.icon = dact.icon;
                        automata.setState(cancel);
                    }
                }
            }
        }

        /// <summary>
        /// Transient state: snaps the stored icon back and goes straight to Draggable, whose
        /// OnEnter re-enables and deactivates the icons. The icon field must be set before
        /// entering.
        /// </summary>
        public class Cancel : AutomataState
        {
            public Draggable next;
            public Icon icon;

            public Cancel(DraggableInputAutomata automata)
                : base(automata)
            {
            }
            protected override void OnEnter()
            {
                icon.reposition();
                automata.setState(next);
            }
        }
    }
}
