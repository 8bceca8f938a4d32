/*
 * Turns a set of controls on or off depending on whether any GUIState on the object currently
 * matches. Awake fills in missing references from components on the same object and collects area
 * actions. updateSync clears every state's draggable objects and takes the first matching state.
 * It then pushes the result into behaviours, area actions, colliders, selectors, input objects,
 * the button and its input, and broadcasts it as syncMatch. Nothing is updated while the scene's
 * Sequence is missing or in tutorial mode. Area action lists are collected immediately and again
 * one frame later through a coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


public class GUISync : MonoBehaviour
{
    public MonoBehaviour[] behaviours;
    public GUIState[] states;

    public MyButton button;
    public ButtonInput buttonInput;
    public bool draggable;
    public bool clickable;
    public bool unclickFast;
    public bool skipButton;
    public bool unclick = true;

    public InputObject[] inputObjects;
    public bool autoInputObjects = true;
    public ObjectViewerInfo info;
    public bool autoInfo;

    public bool addAreaActions;
    public bool addAreaSelectors;
    public bool autoUpdateStates = true;

    public Sequence sequence;
    protected bool sequenceDone;

    public AreaActionBase[] areaActions;
    protected AreaSelector[] areaSelectors;
    public InputHighlighterButton.DraggingType[] areaTypes;
    public bool activeAreaObjects;
    public bool addCollidersWithAreas;
    protected DropArea[] colliders;

    protected SwapScene scene;
    protected bool awaked;

    public string gameDataString = "game";

    /// <summary>
    /// Guarded by awaked because updateSync calls it as well, so setup runs once whichever call
    /// comes first.
    /// </summary>
    protected void Awake()
    {
        if (awaked) return;

        // States are taken from this object only when autoUpdateStates is on and none were
        // assigned.
        if (autoUpdateStates && states.Length == 0)
        {
            states = GetComponents<GUIState>();
        }

        if (!button && !skipButton)
        {
            button = GetComponent<MyButton>();
        }
        if (button && !buttonInput)
        {
            buttonInput = button.GetComponent<ButtonInput>();
        }

        // With no inputs assigned, the object's own InputObject is used, or an empty array so that
        // later loops still have something to iterate.
        if (autoInputObjects && inputObjects.Length == 0)
        {
            var obj = GetComponent<InputObject>();
            if (obj != null)
            {
                inputObjects = new InputObject[] { obj };
            }
            else
            {
                inputObjects = new InputObject[0];
            }
        }

        if (autoInfo)
        {
            info = GetComponent<ObjectViewerInfo>();
        }

        setupAreaActions();

        awaked = true;
    }

    public void setupAreaActions()
    {
        setupAreaActions(false);
    }

    /// <summary>
    /// Keeps an action only if it is not marked skipInEnumerations and its type appears in
    /// areaTypes; an empty areaTypes keeps none.
    /// </summary>
    protected bool filterType(AreaActionBase x)
    {
        if (x.skipInEnumerations) return false;
        foreach (var type in areaTypes)
        {
            if (type == x.type) return true;
        }
        return false;
    }

    /// <summary>
    /// The Sequence is looked up once, first in this transform's scene and then in the default
    /// scene; while it is missing or in tutorial, the lists are left untouched.
    /// </summary>
    public void setupAreaActions(bool fast)
    {
        if (sequence == null && !sequenceDone)
        {
            var scene = SwapScene.GetScene(transform) ?? SwapScene.GetScene(null);
            sequence = scene.GetComponentInChildren<Sequence>();
            if (sequence != null)
            {
                sequence.updateTutorial();
            }
        }
        sequenceDone = true;
        if (sequence == null || sequence.tutorial) return;

        if (addAreaActions)
        {
            // areaActions is replaced only when addAreaActions is set; otherwise the assigned list
            // is kept.
            areaActions = GetComponentsInChildren<AreaActionBase>().Where(filterType).ToArray();
            if (addCollidersWithAreas)
            {
                colliders = areaActions.Select(x => x.GetComponent<DropArea>())
                    .Where(x => x != null).ToArray();
            }
        }
        if (addAreaSelectors)
        {
            areaSelectors = GetComponentsInChildren<AreaSelector>();
        }
        // A non-fast call schedules a fast repeat for the next frame and syncs at once if Awake
        // has finished; the fast path schedules nothing, so the repeat does not loop.
        if (!fast)
        {
            doLateSetup();
            if (awaked)
            {
                updateSync();
            }
        }
    }

    protected void doLateSetup()
    {
        StartCoroutine(doLateSetupCoroutine());
    }

    /// <summary>
    /// Rebuilds the lists one frame later without running another sync.
    /// </summary>
    protected IEnumerator doLateSetupCoroutine()
    {
        yield return null;
        setupAreaActions(true);
    }

    protected void Start()
    {
        updateSync();
    }

    /// <summary>
    /// Result of the last updateSync: true when a state matched or when there are no states.
    /// </summary>
    public bool match { get; protected set; }

    public void updateSync()
    {
        // Calling Awake makes sure references exist when updateSync runs before this object's own
        // Awake.
        Awake();

        if (sequence == null && !sequenceDone)
        {
            sequence = SwapScene.GetScene(null).GetComponentInChildren<Sequence>();
            sequence.updateTutorial();
            setupAreaActions(true);
        }

        sequenceDone = true;
        if (sequence == null || sequence.tutorial) return;

        if (!enabled) return;

        match = states.Length == 0;
        var clickable = this.clickable;
        var draggable = this.draggable;
        // Every state's objects are cleared first, so only the winning state's objects end up
        // draggable, even when lists overlap.
        foreach (var state in states)
        {
            var objects = state.draggableObjects;
            foreach (var o in objects) o.draggable = false;
        }
        // Only the first matching state in array order counts.
        foreach (var state in states)
        {
            if (state.match())
            {
                var objects = state.draggableObjects;
                foreach (var o in objects) o.draggable = true;
                match = true;
                clickable = state.changeClick ? state.clickable : clickable;
                draggable = state.changeDrag ? state.draggable : draggable;
                break;
            }
        }

        if (info != null)
        {
            info.draggable = match;
        }

        BroadcastMessage("syncMatch", match, SendMessageOptions.DontRequireReceiver);

        foreach (var behaviour in behaviours)
        {
            behaviour.enabled = match;
        }
        // activeAreaObjects chooses between setting each action's activedArea flag and enabling or
        // disabling the component itself.
        foreach (AreaActionBase areaAction in areaActions)
        {
            if (activeAreaObjects)
            {
                areaAction.activedArea = match;
            }
            else
            {
                areaAction.enabled = match;
            }
        }
        if (activeAreaObjects && addCollidersWithAreas)
        {
            if(colliders != null)
            foreach (DropArea col in colliders)
            {
                col.enabled = match;
            }
        }
        if (addAreaSelectors)
        {
            if(areaSelectors != null)
            foreach (AreaSelector areaSel in areaSelectors)
            {
                areaSel.enabled = match;
            }
        }
        foreach (InputObject input in inputObjects)
        {
            input.enabled = match;
        }
        if (button)
        {
            if (match)
            {
                button.setActive();
            }
            else
            {
                button.setInactive();
            }
            if (buttonInput != null)
            {
                // Clicks and drags stay off unless matched; for example, match true with clickable
                // false still blocks clicks.
                buttonInput.clickable = match && clickable;
                buttonInput.draggable = match && draggable;
                buttonInput.setupActions();
                // A pending click is cleared when unclick is set, either directly (unclickFast) or
                // by running the input's touch action.
                if (buttonInput.clicked && unclick)
                {
                    if (unclickFast) buttonInput.clicked = false;
                    else ((TouchGesture.ITouchGesture)buttonInput).act();
                }
            }
        }
    }
}
