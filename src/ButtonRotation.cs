/*
 * Switches a CameraRotation on and off from a MyButton. A click toggles rotation with the pressed
 * state, while a drag forces the button pressed and zooms the camera instead. Both paths register
 * this component on a BackStack, so going back resets the camera, clears the button and restores
 * the behaviour lists. behaviours follow the pressed state and negativeBehaviours its opposite.
 * _inClickAction and _inDragAction record which path started the mode.
 */
using UnityEngine;

[RequireComponent(typeof(MyButton))]
public class ButtonRotation : AreaActionBase, IBackStack {
    public CameraRotation cameraRotation;

    public float resetTime = 1;
    public float zoomTime = 1;

    public MonoBehaviour[] behaviours, negativeBehaviours;

    public ButtonInput input;

    protected MyButton button;
    protected BackStack backStack;

    /// <summary>
    /// The raw flags are only meaningful while the button stays pressed, which is why both public
    /// getters AND them with inAction.
    /// </summary>
    protected bool _inDragAction, _inClickAction;

    public bool inAction {
        get {
            return button.pressed;
        }
    }

    public bool inDragAction {
        get {
            return _inDragAction && inAction;
        }
    }

    public bool inClickAction {
        get {
            return _inClickAction && inAction;
        }
    }

    public override InputHighlighterButton.DraggingType type {
        get {
            return InputHighlighterButton.DraggingType.Observe;
        }
    }

    protected void Start() {
        button = GetComponent<MyButton>();
    }

    public override void act() { // clickAction
        action();
    }

    /// <summary>
    /// Pushes onto the back stack only on the switch from inactive to active, so repeated clicks or
    /// drags do not stack duplicates. The BackStack is looked up on first use.
    /// </summary>
    protected void normalizeAction() {
        if (backStack == null)
            backStack = BackStack.getBackStack();

        if (!cameraRotation.actived)
            backStack.addToStack(this);

        cameraRotation.actived = true;
    }

    public void action() {
        _inClickAction = !button.pressed;
        normalizeAction();

        // Releasing the button eases the camera back to its rest rotation over resetTime seconds.
        if (!button.pressed)
            cameraRotation.resetRotation(resetTime);

        // default "un-reliable" behaviour
        cameraRotation.skipEnabling = false;
        cameraRotation.enabled = button.pressed;

        // better way:

        if (button.pressed) { // the system is enabled
            cameraRotation.forceEnable();
        }
        else { // the system is disabled
            backStack.goBack(this);
        }

        foreach (var behaviour in behaviours)
            behaviour.enabled = button.pressed;

        foreach (var behaviour in negativeBehaviours)
            behaviour.enabled = !button.pressed;
    }

    public void doDragAction() {
        // Nothing in this class clears this flag; inDragAction lapses only because it is ANDed
        // with the pressed state.
        _inDragAction = true;
        input.clicked = true;

        // forced input:
        button.pressIcon(true);
        input.skipNextDeselect = true;
        
        normalizeAction();

        // The rotation component is enabled with skipEnabling set and then force-disabled, so the
        // drag path zooms over zoomTime seconds instead of rotating.
        cameraRotation.skipEnabling = true;
        cameraRotation.enabled = true;
        cameraRotation.forceDisable();
        cameraRotation.zoomBaby(zoomTime);

        foreach (var behaviour in behaviours)
            behaviour.enabled = button.pressed;

        foreach (var behaviour in negativeBehaviours)
            behaviour.enabled = !button.pressed;
    }

    protected void clickAction() {
        action();
    }

    /// <summary>
    /// Does nothing while rotation is inactive, so calling it when idle leaves the stack untouched.
    /// </summary>
    public void back() {
        if (cameraRotation.actived)
            backStack.goBack(this);
    }

    /// <summary>
    /// Undoes both entry paths. It resets the camera, clears the button and input flags, and marks
    /// rotation inactive so the next normalizeAction pushes again. Behaviours go off and
    /// negativeBehaviours on, and it reports success with true.
    /// </summary>
    bool IBackStack.back() {
        cameraRotation.resetRotation(resetTime);

        // default "un-reliable" behaviour
        cameraRotation.forceDisable();

        // forced input:
        input.clicked = false;
        button.pressIcon(false);
        button.pressed = false;

        cameraRotation.actived = false;
        input.skipNextDeselect = false;

        foreach (var behaviour in behaviours)
            behaviour.enabled = false;

        foreach (var behaviour in negativeBehaviours)
            behaviour.enabled = true;

        return true;
    }
}
