/*
 * Plays a configured animation forward when activated and backward when the back stack calls
 * IBackStack.back. Camera limits, GUI place, behaviour toggles and the baby's cry and sleep
 * settings switch along with it. act checks objective gates and then calls doAnimation, which
 * prepares camera, GUI and input and starts play after the pre time. playCoroutine starts the clip
 * and schedules endAnimation at the clip's length and stop after the post time. endAnimation
 * restores input and GUI and chains playNext, while stop finishes the toggles and unlocks the back
 * stack.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimation : AreaActionBase, IBackStack, TriggerActionSprite.Act {

    public string objectsDataString = "objects";
    public bool permitBack = true;
    /// <summary>
    /// Set from outside to cancel the next playCoroutine run. The coroutine clears it and returns
    /// before changing anything else.
    /// </summary>
    [HideInInspector]
    public bool aborted = false;
    public Animation objectToAnimate;
    public AnimationClip animationClip;
    public AnimationClip reverseAnimationClip;
    public SequenceWait wait;
    public GameObject endReceiver;
    public bool reverseBack = false;
    public CameraRotation cameraRotation;
    public bool setLimits = false;
    public float maxHorizontal = 1f;
    public float minHorizontal = -1f;
    public float maxVertical = 1f;
    public float minVertical = -1f;
    public float zoomPower = 1f;
    public float maxZoom = 40f;
    public float minZoom = 60f;
    public float naturalZoom = 60f;
    public float preTime;
    public float postTime;
    public float reversePreTime;
    public float reversePostTime;
    public bool subCamera = false;
    public GameObject[] objectsDisabled;
    public MonoBehaviour[] enableAtStart;
    public MonoBehaviour[] enableAtEnd;
    public MonoBehaviour[] disableAtStart;
    public MonoBehaviour[] disableAtEnd;
    public bool skipAnimation = false;
    public bool skipResetOnReversing = false;
    public PushableGUI[] dontShowGUI;
    public GUIState.Place place;
    public GUIInfo guiInfo;
    public Transform baby;
    public bool immediateCry = false;
    /// <summary>
    /// Cry values copied into CharacterBase by setup: the In set after a forward run ends, the Out
    /// set when a reverse run starts. A negative value, such as the default -1, leaves that
    /// CharacterBase value unchanged.
    /// </summary>
    public float currentImmediateCryIn = -1f;
    public float currentMinWaitCryIn = -1f;
    public float currentMaxWaitCryIn = -1f;
    public float currentMinCryIn = -1f;
    public float currentMaxCryIn = -1f;
    public float currentMinCryAfterPauseIn = -1f;
    public float currentMaxCryAfterPauseIn = -1f;
    public float currentImmediateCryOut = -1f;
    public float currentMinWaitCryOut = -1f;
    public float currentMaxWaitCryOut = -1f;
    public float currentMinCryOut = -1f;
    public float currentMaxCryOut = -1f;
    public float currentMinCryAfterPauseOut = -1f;
    public float currentMaxCryAfterPauseOut = -1f;
    public bool immediateCryOnReturn = true;
    public bool immediateCryOnReturnWashing = false;
    public DressBaby dressBaby;
    public WashBaby washBaby;
    public bool locked = false;
    public bool avoidCry = true;
    public bool avoidSleep = true;
    /// <summary>
    /// When set, endAnimation calls its act once this run ends and then clears the reference.
    /// </summary>
    [HideInInspector]
    public PlayAnimation playNext;
    /// <summary>
    /// Makes the next run skip the pre time and the timed clip, calling endAnimation, stop and
    /// setupWait at once. playCoroutine then clears it.
    /// </summary>
    [HideInInspector]
    public bool nextFast = false;
    public ObjectiveCrawling objectiveCrawling;
    public ObjectiveHighChair objectiveHighChair;
    public TextBoxShower box;
    protected CharacterBase characterBase;
    /// <summary>
    /// Camera limits saved by a forward doAnimation when setLimits is on, and written back by a
    /// later reverse run.
    /// </summary>
    protected float oldMaxHorizontal;
    protected float oldMinHorizontal;
    protected float oldMaxVertical;
    protected float oldMinVertical;
    protected float oldMaxZoom;
    protected float oldMinZoom;
    protected float oldNaturalZoom;
    /// <summary>
    /// False from doAnimation until endAnimation or stop sets it. back refuses to reverse while it
    /// is false.
    /// </summary>
    protected bool ended = false;
    public string gameDataString = "game";
    protected BackStack backStack;
    protected InputStack inputStack;
    protected GameData gameData;
    protected ObjectsData objectsData;
    /// <summary>
    /// True while a reverse run started by back is in progress, so that run is not pushed onto the
    /// back stack.
    /// </summary>
    protected bool goBack;
    protected bool reversing;
    /// <summary>
    /// GUI place that endAnimation restores after a reverse run.
    /// </summary>
    public GUIState.Place oldPlace = GUIState.Place.Room;
    /// <summary>
    /// Suppresses one push onto the back stack and is then cleared.
    /// </summary>
    [HideInInspector]
    public bool skipNextStack = false;

    override public InputHighlighterButton.DraggingType type
    {
        get
        {
            return InputHighlighterButton.DraggingType.Observe;
        }
    }

    /// <summary>
    /// Resolves the back stack and the game and objects data by their string keys. act and
    /// playCoroutine read these, so Start must run first.
    /// </summary>
    public void Start()
    {
        backStack = BackStack.getBackStack();
        gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
        objectsData = MySceneManager.getCurrent().data[objectsDataString].data as ObjectsData;
    }

    void TriggerActionSprite.Act.act()
    {
        act();
    }

    /// <summary>
    /// Non-premium players who reached the high chair's recurrence limit get the text box instead
    /// of the animation. So does a crawling objective that cannot run. An active camera rotation is
    /// sent back before the forward run starts.
    /// </summary>
    override public void act()
    {
        if (objectiveHighChair != null && objectiveHighChair.currentRecurrences >= objectiveHighChair.numberOfRecurrencesForNonGoldUsers && !objectsData.premium)
        {
            if (box != null)
            {
                box.show();
            }

            return;
        }

        if (objectiveCrawling != null && !objectiveCrawling.canRun) {
            if (box != null) {
                box.show();
            }

            return;
        }

        if (cameraRotation.actived) {
            cameraRotation.back();
        }
        doAnimation(false, true);
    }

    /// <summary>
    /// Restarts the playback coroutine. doAnimation calls it directly or invokes it by name after
    /// the pre time.
    /// </summary>
    protected void play()
    {
        StopCoroutine("playCoroutine");
        StartCoroutine(playCoroutine());
    }

    protected IEnumerator playCoroutine()
    {
        // A reverse run of a locked instance waits frame by frame until locked is cleared, unless
        // a tutorial is active.
        while (locked && reversing && !gameData.withTutorial)
        {
            yield return null;
        }

        // aborted is consumed here, so each setting cancels one run.
        if (aborted)
        {
            aborted = false;
            yield break;
        }

        // Reversing shows the listed GUIs again before the toggles run; a forward run hides them
        // after.
        if (reversing)
        {
            foreach (PushableGUI pgui in dontShowGUI)
            {
                pgui.dontShow = false;
            }
        }

        // Forward runs enable enableAtStart and disable disableAtStart. Reverse runs undo the end
        // lists by disabling enableAtEnd and enabling disableAtEnd. stop applies the mirror image
        // when the run is over.
        foreach (MonoBehaviour mb in (!reversing) ? enableAtStart : enableAtEnd)
        {
            mb.enabled = !reversing;
        }

        foreach (MonoBehaviour mb in (!reversing) ? disableAtStart : disableAtEnd)
        {
            mb.enabled = reversing;
        }

        if (!reversing)
        {
            foreach (PushableGUI pgui in dontShowGUI)
            {
                pgui.dontShow = true;
            }
        }

        // len is zero with skipAnimation. Otherwise it is the reverse clip's length when reversing
        // and that clip exists, else the forward clip's length. For a 2 s clip and postTime 0.5,
        // endAnimation fires at 2 s and stop at 2.5 s.
        float len = !skipAnimation ? ((!reversing || reverseAnimationClip == null) ? animationClip.length : reverseAnimationClip.length) : 0f;
        float stopTime = ((!reversing) ? postTime : reversePostTime) + len;

        // The Out settings are applied at the start of a reverse run. The In settings are applied
        // only when a forward run ends, in endAnimation.
        if (reversing)
        {
            setup(true);
        }

        // Camera rotation is reset on every forward run, and on reverse runs unless
        // skipResetOnReversing is set.
        if (!reversing || !skipResetOnReversing)
        {
            resetRotation();
        }

        // nextFast is copied because the fast branch clears it before the back-stack code reads
        // it.
        bool nf = nextFast;

        if (!nextFast)
        {
            // Both clips are stopped first, so a run that interrupts another starts from a clean
            // state.
            objectToAnimate.Stop(animationClip.name);

            if (reverseAnimationClip != null)
            {
                objectToAnimate.Stop(reverseAnimationClip.name);
            }

            if (!skipAnimation)
            {
                // Without a reverse clip, the forward clip is played backwards from its end at
                // speed -1.
                if (reverseAnimationClip == null || !reversing)
                {
                    objectToAnimate.Rewind(animationClip.name);
                    objectToAnimate[animationClip.name].speed = (!reversing) ? 1 : -1;
                    objectToAnimate[animationClip.name].normalizedTime = (!reversing) ? 0 : 1;
                    objectToAnimate.Play(animationClip.name);
                } else
                {
                    objectToAnimate.Rewind(reverseAnimationClip.name);
                    objectToAnimate.Play(reverseAnimationClip.name);
                }
            }
            
            // A later doAnimation's CancelInvoke clears these, so a new run replaces this
            // schedule.
            Invoke("endAnimation", len);
            Invoke("stop", stopTime);

            if (wait != null)
            {
                Invoke("setupWait", stopTime);
            }
        }
        else
        {
            // Fast path: the end handlers run synchronously in this frame.
            endAnimation();
            stop();

            if (wait != null)
            {
                setupWait();
            }

            nextFast = false;
        }

        // Only runs not started by back are pushed. A normal push locks the back stack until
        // endAnimation or stop unlocks it; a fast run leaves it unlocked.
        if (permitBack && !goBack)
        {
            if (skipNextStack)
            {
                skipNextStack = false;
            }
            else
            {
                backStack.addToStack(this);

                if (!nf)
                {
                    backStack.locked = true;
                }
            }
        }
    }

    /// <summary>
    /// Finishes the run after the post time: applies the end toggles, marks the run ended and
    /// unlocks the back stack.
    /// </summary>
    protected void stop()
    {
        ended = true;

        foreach (MonoBehaviour mb in (!reversing) ? enableAtEnd : enableAtStart)
        {
            mb.enabled = !reversing;
        }

        foreach (MonoBehaviour mb in (!reversing) ? disableAtEnd : disableAtStart)
        {
            mb.enabled = reversing;
        }
        
        goBack = false;

        if (permitBack)
        {
            backStack.locked = false;
        }
    }

    /// <summary>
    /// Passes the clip length as the reset duration, or zero when the animation is skipped.
    /// </summary>
    protected void resetRotation()
    {
        if (cameraRotation != null)
        {
            cameraRotation.resetRotation(!skipAnimation ? animationClip.length : 0f);
        }
    }

    /// <summary>
    /// Copies source into dest only when it is zero or positive. With source -1, dest keeps its
    /// value; with source 3, dest becomes 3.
    /// </summary>
    protected void setElement(ref float dest, float source)
    {
        if (source >= 0)
        {
            dest = source;
        }
    }

    /// <summary>
    /// Applies the In settings (exit false) or the Out settings (exit true) to the baby's
    /// CharacterBase. That component is found under baby on first use and cached. Nothing happens
    /// when baby is null.
    /// </summary>
    protected void setup(bool exit)
    {
        if (baby == null)
        {
            return;
        }

        if (characterBase == null)
        {
            characterBase = baby.GetComponentInChildren<CharacterBase>();
        }

        bool dressing = dressBaby != null && dressBaby.dressing;
        bool washing = washBaby != null && washBaby.washing;

        setElement(ref characterBase.currentImmediateCry, (!exit) ? currentImmediateCryIn : currentImmediateCryOut);
        setElement(ref characterBase.currentMinWaitCry, (!exit) ? currentMinWaitCryIn : currentMinWaitCryOut);
        setElement(ref characterBase.currentMaxWaitCry, (!exit) ? currentMaxWaitCryIn : currentMaxWaitCryOut);
        setElement(ref characterBase.currentMinCry, (!exit) ? currentMinCryIn : currentMinCryOut);
        setElement(ref characterBase.currentMaxCry, (!exit) ? currentMaxCryIn : currentMaxCryOut);
        setElement(ref characterBase.currentMinCryAfterPause, (!exit) ? currentMinCryAfterPauseIn : currentMinCryAfterPauseOut);
        setElement(ref characterBase.currentMaxCryAfterPause, (!exit) ? currentMaxCryAfterPauseIn : currentMaxCryAfterPauseOut);

        characterBase.currentTransitionTime = 0;

        if (avoidCry)
        {
            // stopCryNumber works as a counter: entry adds 1 and exit subtracts 1, so several
            // active instances add up.
            characterBase.stopCryNumber += (!exit) ? 1 : -1;
        }

        if (avoidSleep)
        {
            // Sleep is blocked on entry and allowed again on exit.
            characterBase.canSleep = exit;
        }

        // An immediate cry is allowed on entry while dressing, or on exit while dressing or
        // washing, each behind its own flag.
        if ((immediateCry && dressing && !exit) || (immediateCryOnReturn && dressing && exit) || (immediateCryOnReturnWashing && washing && exit))
        {
            characterBase.canCryNow();
        }

        characterBase.setupAnimationNow(false);
    }

    /// <summary>
    /// Prepares a run in either direction and starts play, either now or after that direction's pre
    /// time.
    /// </summary>
    protected void doAnimation(bool reverse, bool reset = false)
    {
        // The input stack is fetched from the current scene on first use.
        if (inputStack == null) {
            inputStack = SwapScene.GetScene(null).inputStack;
        }

        // A reverse run reactivates the objects that the forward endAnimation deactivated.
        if (reverse)
        {
            foreach (GameObject obj in objectsDisabled)
            {
                obj.SetActive(true);
            }

        }

        // During the run the GUI is switched to the None place; endAnimation sets the final place.
        if (place != GUIState.Place.None)
        {
            guiInfo.place = GUIState.Place.None;
            guiInfo.change();
        }

        reversing = reverse;

        // Forward runs save the camera's current limits before applying this instance's limits.
        // Reverse runs write back whatever the last forward run saved.
        if (setLimits)
        {
            if (!reverse)
            {
                oldMaxHorizontal = cameraRotation.maxHorizontal;
                oldMinHorizontal = cameraRotation.minHorizontal;
                oldMaxVertical = cameraRotation.maxVertical;
                oldMinVertical = cameraRotation.minVertical;
                oldMaxZoom = cameraRotation.maxZoom;
                oldMinZoom = cameraRotation.minZoom;
                oldNaturalZoom = cameraRotation.naturalZoom;

                cameraRotation.maxHorizontal = maxHorizontal;
                cameraRotation.minHorizontal = minHorizontal;
                cameraRotation.maxVertical = maxVertical;
                cameraRotation.minVertical = minVertical;
                cameraRotation.maxZoom = maxZoom;
                cameraRotation.minZoom = minZoom;
                cameraRotation.naturalZoom = naturalZoom;
            }
            else
            {
                cameraRotation.maxHorizontal = oldMaxHorizontal;
                cameraRotation.minHorizontal = oldMinHorizontal;
                cameraRotation.maxVertical = oldMaxVertical;
                cameraRotation.minVertical = oldMinVertical;
                cameraRotation.maxZoom = oldMaxZoom;
                cameraRotation.minZoom = oldMinZoom;
                cameraRotation.naturalZoom = oldNaturalZoom;
            }
        }

        ended = false;
        float preTime = !reverse ? this.preTime : this.reversePreTime;

        if (endReceiver == null)
        {
            endReceiver = gameObject;
        }

        // All inputs stay disabled until endAnimation re-enables them.
        inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null, true);
        // endReceiver defaults to this object. The boolean argument tells receivers whether the
        // run is reversing.
        endReceiver.SendMessage("startPlayAnimation", reversing, SendMessageOptions.DontRequireReceiver);

        // Clears every Invoke still pending from an earlier run, including play, endAnimation,
        // stop and setupWait.
        CancelInvoke();

        if (preTime == 0 || nextFast)
        {
            play();
        }
        else
        {
            Invoke("play", preTime);
        }
    }

    protected void setupWait()
    {
        wait.terminated = true;
    }

    /// <summary>
    /// Runs when the clip finishes. On forward runs it hides objectsDisabled and applies the In
    /// settings. It then restores input, notifies endReceiver, marks the run ended and sets the GUI
    /// place for the new state.
    /// </summary>
    protected void endAnimation()
    {
        if (!reversing)
        {
            foreach (GameObject obj in objectsDisabled)
            {
                obj.SetActive(false);
            }

            setup(false);
        }

        inputStack.enableInputs();
        endReceiver.SendMessage("endPlayAnimation", reversing, SendMessageOptions.DontRequireReceiver);

        ended = true;
        goBack = false;
        backing = false;

        if (permitBack)
        {
            backStack.locked = false;
        }

        if (place != GUIState.Place.None)
        {
            if (reversing)
            {
                guiInfo.place = oldPlace;
            }
            else
            {
                guiInfo.place = place;
            }

            // With subCamera on, the GUI's sub camera is on after a forward run and off after a
            // reverse one.
            if (subCamera)
            {
                guiInfo.subCamera = !reversing;
            }

            guiInfo.change();
        }

        // playNext acts once this run's state is settled and is then cleared, so each assignment
        // chains exactly once.
        if (playNext != null) {
            playNext.act();
            playNext = null;
        }
    }

    /// <summary>
    /// Alias for goBack. It is readable from outside but settable only by this class and
    /// subclasses.
    /// </summary>
    public bool backing
    {
        get
        {
            return goBack;
        }
        protected set
        {
            goBack = value;
        }
    }

    /// <summary>
    /// Called by the back stack. backing is raised before the ended check, so a refused call leaves
    /// goBack set until endAnimation or stop clears it. Otherwise the stack is locked and a reverse
    /// run starts, and in a tutorial locked is cleared.
    /// </summary>
    bool IBackStack.back()
    {
        backing = true;
        if (!ended) return false;
        backStack.locked = true;
        goBack = true;
        doAnimation(true, true);

        if (gameData.withTutorial)
        {
            locked = false;
        }

        return true;
    }
}
