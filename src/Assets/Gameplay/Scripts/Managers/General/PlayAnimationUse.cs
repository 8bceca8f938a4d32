/*
 * Plays one animation clip forward when activated, and backward at speed -1 when the back stack
 * calls IBackStack.back. Camera limits, GUI place, behaviour toggles and the baby's cry and sleep
 * settings switch along with it. act checks the crawling objective, then doAnimation prepares the
 * run and starts play after the pre time. playCoroutine starts the clip, schedules endAnimation at
 * the clip's length and stop after the post time, and forward runs push this onto the back stack.
 * Receivers are told startPlayAnimationUse and endPlayAnimationUse.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimationUse : AreaActionBase, IBackStack
{
    public bool permitBack = true;
    public Animation objectToAnimate;
    public AnimationClip animationClip;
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
    public GameObject[] objectsDisabled;
    public MonoBehaviour[] enableAtStart;
    public MonoBehaviour[] enableAtEnd;
    public GUIState.Place place;
    public GUIInfo guiInfo;
    public Transform baby;
    public bool immediateCry = false;
    /// <summary>
    /// Cry values copied into CharacterBase by setup: the In set after a forward run ends, the Out
    /// set when a reverse run starts. A negative value, such as the default -1, leaves that value
    /// unchanged.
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
    public ObjectiveCrawling objectiveCrawling;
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
    /// <summary>
    /// True while a reverse run started by back is in progress, so that run is not pushed onto the
    /// back stack.
    /// </summary>
    protected bool goBack;
    protected bool reversing;
    public GUIState.Place oldPlace = GUIState.Place.Room;

    override public InputHighlighterButton.DraggingType type
    {
        get
        {
            return InputHighlighterButton.DraggingType.Use;
        }
    }

    /// <summary>
    /// Resolves the back stack and game data by key; playCoroutine reads gameData.
    /// </summary>
    public void Start()
    {
        backStack = BackStack.getBackStack();
        gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
    }

    /// <summary>
    /// A crawling objective that cannot run shows the text box instead of the animation. An active
    /// camera rotation is sent back before the forward run starts.
    /// </summary>
    override public void act()
    {
        if (objectiveCrawling != null && !objectiveCrawling.canRun)
        {
            if (box != null)
            {
                box.show();
            }

            return;
        }

        if (cameraRotation != null && cameraRotation.actived)
        {
            cameraRotation.back();
        }

        doAnimation(false, true);
    }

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
            yield return null;

        // Forward runs enable enableAtStart; reverse runs disable enableAtEnd. stop applies the
        // mirror image when the run is over.
        foreach (MonoBehaviour mb in (!reversing) ? enableAtStart : enableAtEnd)
        {
            mb.enabled = !reversing;
        }

        // The forward stop time is postTime plus the clip length. Reversing uses reversePostTime
        // alone, while endAnimation is still scheduled at the full clip length. With a 2 s clip
        // and reversePostTime 0.5, stop fires at 0.5 s and endAnimation at 2 s.
        float stopTime = (!reversing) ? postTime + animationClip.length : reversePostTime;

        // The Out settings are applied at the start of a reverse run; the In settings only when a
        // forward run ends.
        if (reversing)
        {
            setup(true);
        }

        // One clip serves both directions: reversing plays it from its end at speed -1.
        objectToAnimate.Stop(animationClip.name);
        objectToAnimate.Rewind(animationClip.name);
        objectToAnimate[animationClip.name].speed = (!reversing) ? 1 : -1;
        objectToAnimate[animationClip.name].normalizedTime = (!reversing) ? 0 : 1;
        objectToAnimate.Play(animationClip.name);
        resetRotation();
        // A later doAnimation's CancelInvoke clears these, so a new run replaces this schedule.
        Invoke("endAnimation", animationClip.length);
        Invoke("stop", stopTime);

        if (wait != null)
        {
            Invoke("setupWait", stopTime);
        }

        // Only runs not started by back are pushed. Each push locks the back stack until
        // endAnimation or stop unlocks it.
        if (permitBack && !goBack)
        {
            backStack.addToStack(this);
            backStack.locked = true;
        }
    }

    /// <summary>
    /// Finishes the run after the post time: applies the end toggles, marks the run ended and
    /// unlocks the back stack.
    /// </summary>
    protected void stop() {
        ended = true;
        foreach (MonoBehaviour mb in (!reversing) ? enableAtEnd : enableAtStart)
        {
            mb.enabled = !reversing;
        }
        goBack = false;
        if (permitBack) {
            backStack.locked = false;
        }
    }

    /// <summary>
    /// Passes the clip length as the duration of the rotation reset.
    /// </summary>
    protected void resetRotation() {
        if (cameraRotation != null) {
            cameraRotation.resetRotation(animationClip.length);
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
    protected void doAnimation(bool reverse, bool reset = false) {
        if (inputStack == null)
        {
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
        if (setLimits) {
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

        // All inputs stay disabled until endAnimation re-enables them. The boolean sent next tells
        // receivers whether the run is reversing.
        inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null, true);
        endReceiver.SendMessage("startPlayAnimationUse", reversing, SendMessageOptions.DontRequireReceiver);

        // Clears every Invoke still pending from an earlier run, including play, endAnimation,
        // stop and setupWait.
        CancelInvoke();

        // There is no fast path here; only a zero pre time plays at once.
        if (preTime == 0)
        {
            play();
        } else
        {
            Invoke("play", preTime);
        }
    }

    protected void setupWait() {
        wait.terminated = true;
    }

    /// <summary>
    /// Runs when the clip finishes. On forward runs it hides objectsDisabled and applies the In
    /// settings. It then restores input, notifies endReceiver, marks the run ended and sets the GUI
    /// place.
    /// </summary>
    protected void endAnimation() {
        if (!reversing)
        {
            foreach (GameObject obj in objectsDisabled)
            {
                obj.SetActive(false);
            }

            setup(false);
        }

        inputStack.enableInputs();
        endReceiver.SendMessage("endPlayAnimationUse", reversing, SendMessageOptions.DontRequireReceiver);
        ended = true;
        goBack = false;
        backing = false;

        if (permitBack) {
            backStack.locked = false;
        }

        if (place != GUIState.Place.None) {
            if (reversing) {
                guiInfo.place = oldPlace;
            }
            else
            {
                guiInfo.place = place;
            }

            guiInfo.change();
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
