/*
 * Drives a character's crying and sleeping cycles with randomized Unity Invoke timers, and keeps a
 * State struct of animation flags that is mirrored to a state viewer and a GUIInfo on each
 * assignment. Each state change either restarts or advances a tree of CharacterComplexAnimation
 * nodes, which yield animation names lazily through persistent enumerators that the Character
 * plays. Cry changes cycle through setupCry, changeCry and doChangeCry, while sleep changes cycle
 * through setupSleep, setupSleepCoroutine, changeSleep and doChangeSleep, and each step schedules
 * the next. initAll runs once, and only after both initialize(character) and startSetup (called
 * from OnEnable) have happened while the component is enabled. The growth-event subclass swaps
 * which child animation it plays when a named event arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the current State and the cry and sleep timers, and overrides initialize and
/// requestAnimation from its base class.
/// </summary>
public class CharacterBase : CharacterModifier {
    public CharacterNurseryMovements nurseryMovements;
    protected Character character;
    public DragAnimation trapunta;
    /// <summary>
    /// Window bounds are passed to generateChildren.inTime; when the clock is in neither the day
    /// nor the night window, currentSleep reports sleeping.
    /// </summary>
    public int startDay = 0; //time in second
    public int stopDay = 0;  //time in second
    public int startNight = 0; //time in second
    public int stopNight = 0;
    public CharacterComplexAnimation baseAnimation;
    public AnimationBoolean startCryAfterSleeping;
    public CharacterStateViewer stateViewer;
    public AnimationBoolean skipReset;
    /// <summary>
    /// When true, every updateState call restarts the animation tree instead of appending the next
    /// animation.
    /// </summary>
    public bool resetAtNext = false;
    /// <summary>
    /// Set only while the state setter calls exitSleepNow, so that doChangeSleep writes _state
    /// directly instead of assigning state again from inside the setter.
    /// </summary>
    protected bool skipStateUpdate = false;
    /// <summary>
    /// True only during sleepNow's immediate changeSleep(-1) call; it makes doChangeSleep treat the
    /// character as sleeping and keep sleepNowActived set.
    /// </summary>
    protected bool inSleepNow = false;

    public GenerateChildren generateChildren;
    protected bool resetting = false;
    protected bool _cry = false;
    protected bool _sleep = false;
    protected bool internalSleep = false;

	public float fadeBase = -1f;

	public string loopAnimationWhenDisabled = string.Empty;

    /// <summary>
    /// Set by sleepNow and cleared by exitSleepNow.
    /// </summary>
    public bool startedSleepNow {
        get;
        protected set;
    }
    /// <summary>
    /// Set by sleepNow and cleared by the next doChangeSleep that runs outside sleepNow; while it
    /// is set, goAwake does nothing and sleepNow returns early.
    /// </summary>
    public bool sleepNowActived {
        get;
        protected set;
    }

    /// <summary>
    /// When assigned, baseState overwrites quiltUp from its expanded flag; doChangeSleep, sleepNow
    /// and goAwake use it without a null check, so it must be set before they run.
    /// </summary>
    [HideInInspector]
    public QuiltState quiltState;

    protected bool _canCry = true;
    /// <summary>
    /// The getter also returns false while sleeping. Setting it cancels pending cry setups and
    /// schedules doChangeCry after a random after-pause delay, 15–30 s with the defaults.
    /// </summary>
    public bool canCry {
        set {
            _canCry = value;

            CancelInvoke("setupCryFast");
            CancelInvoke("setupCry");
            changeCry(getTime(currentMinCryAfterPause, currentMaxCryAfterPause));
        }
        get {
            return _canCry && !state.sleeping;
        }
    }

    protected bool _canSleep = true;
    /// <summary>
    /// Setting it schedules doChangeSleep after an after-pause delay, but changeSleep only replaces
    /// a pending timer if the new delay is shorter.
    /// </summary>
    public bool canSleep {
        set {
            _canSleep = value;
            changeSleep(getTime(currentMinSleepingAfterPause, currentMaxSleepingAfterPause));
        }
        get {
            return _canSleep;
        }
    }
        

    protected bool _shouldCry = true;
    /// <summary>
    /// doChangeCry assigns this, which schedules doChangeCry in 15–30 s, but the setupCry call
    /// later in doChangeCry replaces that timer with its own.
    /// </summary>
    public bool shouldCry {
        set {
            _shouldCry = value;

            CancelInvoke("setupCryFast");
            CancelInvoke("setupCry");
            changeCry(getTime(currentMinCryAfterPause, currentMaxCryAfterPause));
        }
        get {
            return _shouldCry;
        }
    }

    protected bool _shouldSleep = true;

    /// <summary>
    /// Defaults are in seconds; doChangeCry copies them into the current values after each cry
    /// change, so an override of a current value lasts only until the next change. With these
    /// values a pause lasts 60–1800 s and a cry 300–1800 s.
    /// </summary>
    public float defaultImmediateCry = 0.2f;
    public float defaultMinWaitCry = 60;
    public float defaultMaxWaitCry = 30 * 60;
    public float defaultMinCry = 5 * 60;
    public float defaultMaxCry = 30 * 60;
    public float defaultMinCryAfterPause = 15;
    public float defaultMaxCryAfterPause = 30;

    /// <summary>
    /// doChangeSleep copies these into the current sleeping values after each sleep change.
    /// </summary>
    public float defaultMaxSleepingTollerance = 5 * 60;
    public float defaultMinSleepingAfterPause = 15;
    public float defaultMaxSleepingAfterPause = 30;

	/// <summary>
	/// updateState restores currentTransitionTime to this after each appended animation.
	/// </summary>
	public float defaultTransitionTime = -1;

    public float currentImmediateCry = 0.2f;
    public float currentMinWaitCry = 60;
    public float currentMaxWaitCry = 30 * 60;
    public float currentMinCry = 5 * 60;
    public float currentMaxCry = 30 * 60;
    public float currentMinCryAfterPause = 15;
    public float currentMaxCryAfterPause = 30;

    public float currentMaxSleepingTollerance = 5 * 60;
    public float currentMinSleepingAfterPause = 15;
    public float currentMaxSleepingAfterPause = 30;

    /// <summary>
    /// Nap length used by sleepNow before the next forced sleep check, 450–900 s.
    /// </summary>
    public float currentDaySleepingMin = 7.5f * 60;
    public float currentDaySleepingMax = 15 * 60;

	public float currentTransitionTime = -1;

    /// <summary>
    /// Seconds between the setupSleep calls made by setupSleepContinue.
    /// </summary>
    public float setupSleepRescanTime = 1;

    [System.Serializable]
    public struct State {
        public bool firstAnimation;

        public bool terminated;

        public bool dressing;
        public bool washing;
        public bool washingFace;
        public bool feeding;

        public bool preHugging;
        public bool hugging;

        public bool quiltUp;

        public bool rattling;
        public bool pacifier;
        public bool duck;
        public bool musicBox;
        public bool sleeping;
        public bool crying;
        public bool peluche;
        public bool awake;
        /// <summary>
        /// updateState decrements this on each non-restart update, so a value of N lasts for N
        /// appended animations.
        /// </summary>
        public int touched;
        public static class eTouched { public const int Non = 0, ByGame = 1; }
        public bool outdoor;
        public bool outdoorCrying;


        public bool crawling;
        public bool crawlingDown;
        public bool crawlingUpDown;
        public bool crawlingUp;
        public bool crawlingStop;

        public bool highChair;
        public bool highChairFeedReady;
        public bool highChairFeedAccepted;
        public bool highChairFeedRefused;
        public bool highChairFeedWater;
        public bool highChairFeedKeys;
        public bool highChairFeedBall;
        public bool highChairFeedRattle01;
        public bool highChairFeedRattle02;
        public bool highChairFeedCar;


        public bool walker;
        public bool walkerMove;
        public bool walkerStarted;
        public bool walkerForward;
        public bool walkerAccelerate;
        public bool walkerDecelerate;
        public bool walkerRun;
        public bool walkerHit;
        public bool walkerEnded;

        public bool illness;
        public bool illness1;
        public bool illness2;
        public bool illness3;
		public bool curingIllness;
        public bool curingSneeze;

        public bool rocking;
		public int rocker;

        public bool birthday;
		public bool birthdayWait1;
		public bool birthdayWait2;
		public bool birthdayOpen;
		public bool birthdayWirstle;
		public bool birthdayCandle;


        public bool walking;

		public bool carpet;
		public int currentGame;
		public bool car;
		public bool carHit;

        /// <summary>
        /// Sets every flag to false except awake and walkerForward, which start true, and sets the
        /// counters to zero.
        /// </summary>
        public State(CharacterBase _characterBase) {
            firstAnimation = false;

            terminated = false;

            dressing = false;
            washing = false;
            washingFace = false;
            feeding = false;
            sleeping = false;
            quiltUp = false;
            crying = false;
            preHugging = false;
            hugging = false;
            rattling = false;
            pacifier = false;
            duck = false;
            musicBox = false;
            peluche = false;

            outdoor = false;
            outdoorCrying = false;
            awake = true;
            touched = 0;

            crawling = false;
            crawlingDown = false;
            crawlingUpDown = false;
            crawlingUp = false;
            crawlingStop = false;

            highChair = false;
            highChairFeedReady = false;
            highChairFeedAccepted = false;
            highChairFeedRefused = false;
            highChairFeedWater = false;
            highChairFeedKeys = false;
            highChairFeedBall = false;
            highChairFeedRattle01 = false;
            highChairFeedRattle02 = false;
			highChairFeedCar = false;

            walker = false;
            walkerMove = false;
            walkerStarted = false;
            walkerForward = true;
            walkerAccelerate = false;
            walkerDecelerate = false;
            walkerRun = false;
            walkerHit = false;
            walkerEnded = false;

            illness = false;
            illness1 = false;
            illness2 = false;
            illness3 = false;
            curingIllness = false;
            curingSneeze = false;

            rocking = false;
            rocker = 0;

            birthday = false;
            birthdayWait1 = false;
            birthdayWait2 = false;
            birthdayOpen = false;
            birthdayWirstle = false;
            birthdayCandle = false;

            walking = false;

            carpet = false;
			currentGame = 0;

			car = false;
			carHit = false;
        }
    }

    protected State _state;
    /// <summary>
    /// Holds the value _state had before the latest baseState assignment.
    /// </summary>
    protected State _oldState;
    /// <summary>
    /// Setting this records the new state, mirrors it to the GUI, ends an active sleepNow nap when
    /// the quilt is no longer up, and then updates the animation.
    /// </summary>
    public State state {
        get {
            return _state;
        }
        set {
            baseState = value;
            if (guiInfo != null) {
                guiInfo.sleeping = _state.sleeping;
                guiInfo.awake = _state.awake;
                guiInfo.quiltUp = _state.quiltUp;
                guiInfo.change();
            }

            // The nap is not ended when the previous state was hugging; skipStateUpdate keeps
            // doChangeSleep from assigning state again while this setter is still running.
            if (!value.quiltUp && sleepNowActived && !_oldState.hugging) {
                skipStateUpdate = true;
                exitSleepNow();
                skipStateUpdate = false;
            }

            tryUpdateState();
        }
    }

    /// <summary>
    /// Same as state, but without the GUI mirroring and without the sleepNow exit check.
    /// </summary>
    public State fastState {
        get {
            return _state;
        }
        set {
            baseState = value;
            tryUpdateState();
        }
    }

    /// <summary>
    /// terminated is always cleared, and quiltUp is taken from quiltState when one exists, so the
    /// value a caller gives for quiltUp is replaced.
    /// </summary>
    protected State baseState {
        get {
            return _state;
        }
        set {
            _oldState = _state;
            _state = value;
            _state.terminated = false;

            if(quiltState != null) _state.quiltUp = !quiltState.expanded;

            if (stateViewer != null) {
                stateViewer.firstAnimation = _state.firstAnimation;
                stateViewer.terminated = _state.terminated;
                stateViewer.dressing = _state.dressing;
                stateViewer.washing = _state.washing;
                stateViewer.washingFace = _state.washingFace;
                stateViewer.feeding = _state.feeding;
                stateViewer.sleeping = _state.sleeping;
                stateViewer.quiltUp = _state.quiltUp;
                stateViewer.crying = _state.crying;
                stateViewer.preHugging = _state.preHugging;
                stateViewer.hugging = _state.hugging;
                stateViewer.rattling = _state.rattling;
                stateViewer.pacifier = _state.pacifier;
                stateViewer.duck = _state.duck;
                stateViewer.musicBox = _state.musicBox;
                stateViewer.peluche = _state.peluche;
                stateViewer.outdoor = _state.outdoor;
                stateViewer.outdoorCrying = _state.outdoorCrying;
                stateViewer.awake = _state.awake;
                stateViewer.touched = _state.touched;
                stateViewer.crawling = _state.crawling;
                stateViewer.crawlingDown = _state.crawlingDown;
                stateViewer.crawlingUpDown = _state.crawlingUpDown;
                stateViewer.crawlingUp = _state.crawlingUp;
                stateViewer.crawlingStop = _state.crawlingStop;
                stateViewer.highChair = _state.highChair;
                stateViewer.highChairFeedReady = _state.highChairFeedReady;
                stateViewer.highChairFeedAccepted = _state.highChairFeedAccepted;
                stateViewer.highChairFeedRefused = _state.highChairFeedRefused;
                stateViewer.highChairFeedWater = _state.highChairFeedWater;
                stateViewer.highChairFeedKeys = _state.highChairFeedKeys;
                stateViewer.highChairFeedBall = _state.highChairFeedBall;
                stateViewer.highChairFeedRattle01 = _state.highChairFeedRattle01;
                stateViewer.highChairFeedRattle02 = _state.highChairFeedRattle02;
                stateViewer.walker = _state.walker;
                stateViewer.walkerMove = _state.walkerMove;
                stateViewer.walkerStarted = _state.walkerStarted;
                stateViewer.walkerForward = _state.walkerForward;
                stateViewer.walkerAccelerate = _state.walkerAccelerate;
                stateViewer.walkerDecelerate = _state.walkerDecelerate;
                stateViewer.walkerRun = _state.walkerRun;
                stateViewer.walkerHit = _state.walkerHit;
                stateViewer.walkerEnded = _state.walkerEnded;
                stateViewer.curingSneeze = _state.curingSneeze;
                stateViewer.illness = _state.illness;
                stateViewer.illness1 = _state.illness1;
                stateViewer.illness2 = _state.illness2;
                stateViewer.illness3 = _state.illness3;
                stateViewer.rocking = _state.rocking;
                stateViewer.rocker = _state.rocker;
                stateViewer.curingIllness = _state.curingIllness;
                stateViewer.highChairFeedCar = _state.highChairFeedCar;
                stateViewer.birthday = _state.birthday;
                stateViewer.birthdayWait1 = _state.birthdayWait1;
                stateViewer.birthdayWait2 = _state.birthdayWait2;
                stateViewer.birthdayOpen = _state.birthdayOpen;
                stateViewer.birthdayWirstle = _state.birthdayWirstle;
                stateViewer.birthdayCandle = _state.birthdayCandle;
                stateViewer.walking = _state.walking;
                stateViewer.carpet = _state.carpet;
                stateViewer.currentGame = _state.currentGame;
                stateViewer.car = _state.car;
                stateViewer.carHit = _state.carHit;
            }
        }
    }
    public State oldState {
        get {
            return _oldState;
        }
    }

    protected System.Random random = new System.Random();

    /// <summary>
    /// Uniform value in [start, stop); for example getTime(15, 30) with NextDouble 0.5 gives 22.5.
    /// </summary>
    protected float getTime(float start, float stop) {
        return start + (stop - start) * (float)random.NextDouble();
    }

    /// <summary>
    /// firstSetup is cleared at the end of initAll; firstSetupSleep and firstSetupCry make the
    /// first sleep and cry evaluation happen immediately instead of after a delay.
    /// </summary>
    protected bool firstSetup = true;
    protected bool firstSetupSleep = true;
    protected bool firstSetupCry = true;
    /// <summary>
    /// initAll sets initialized and needs initializeDone (from initialize) and startSetupDone (from
    /// startSetup) before it runs.
    /// </summary>
    protected bool initialized = false;
    protected bool inizialized = false;
    protected bool initializeDone = false;
    protected bool startSetupDone = false;

    /// <summary>
    /// Optionally replaces _state without the setter, then marks awake only when sleeping outside a
    /// sleepNow nap. It leaves sleeping unchanged, skips the setter and animation update when fast
    /// is true, and returns the resulting copy.
    /// </summary>
    public State goAwake(bool fast = false, State? st = null) {
        if (st.HasValue) {
            _state = st.Value;
        }

        if (_state.sleeping && !sleepNowActived) {
            _state.awake = true;
            quiltState.setupAwake(false);
            if (!fast) {
                state = _state;
            }
        }
        return _state;
    }

    protected GUIInfo guiInfo;
    /// <summary>
    /// Finds a GUIInfo among the parents and copies the current flags into it, then initializes if
    /// a character is already known.
    /// </summary>
    public void Start() {
        if (guiInfo == null) {

            guiInfo = GetComponentInParent<GUIInfo>();
        }

        if (guiInfo != null) {
            guiInfo.sleeping = _state.sleeping;
            guiInfo.awake = _state.awake;
            guiInfo.quiltUp = _state.quiltUp;
        }

        if (!initialized && character != null) {
            initialize(character);
        }
    }

    /// <summary>
    /// Without fade, the next animation is appended with a transition time of 0.
    /// </summary>
    public void setupAnimationNow(bool fade = false) {
        if(character == null) return;
		if (!fade)
			currentTransitionTime = 0;
        character.resetAnimations();
    }

    protected bool currentSleeping = false;
    protected bool goChangeCry = false;
    /// <summary>
    /// Named Invoke target; setupCry cancels pending calls to it.
    /// </summary>
    protected void setupCryFast() {
        setupCry(false);
    }

    protected void setupSleepFast() {
        setupSleep();
    }


    /// <summary>
    /// Stops any pending coroutine first, so only one can be queued; one frame later canCry becomes
    /// true, which also reschedules the cry.
    /// </summary>
    public void canCryAtNextFrame() {
        stopCanCryAtNextFrame();
        StartCoroutine("canCryAtNextFrameCoroutine");
    }

    /// <summary>
    /// Asks parent objects to handle rescanAreas.
    /// </summary>
    public void updateCollections() {
        SendMessageUpwards("rescanAreas");
    }

    protected IEnumerator canCryAtNextFrameCoroutine() {
        yield return null;
        canCry = true;
    }

    public void stopCanCryAtNextFrame() {
        StopCoroutine("canCryAtNextFrameCoroutine");
    }

    /// <summary>
    /// A negative time runs doChangeCry now; otherwise it replaces any pending call. Nothing
    /// happens while canChangeCryAutomatically is false.
    /// </summary>
    protected void changeCry(float time) {
        if (!canChangeCryAutomatically) {
            return;
        }

        if (time < 0) {
            doChangeCry();
        } else {
            CancelInvoke("doChangeCry");
            Invoke("doChangeCry", time);
        }
    }

    /// <summary>
    /// Applies the cry decision from the previous setupCry, resets the current timings to the
    /// defaults, and schedules the next change.
    /// </summary>
    protected void doChangeCry() {
        State _s = state;

        // On the first run, canCryNow may set shouldCry with probability currentImmediateCry (20%
        // by default); later runs take nextShouldCry.
        if(firstSetupCry) {
            canCryNow(true);
        } else {
            shouldCry = nextShouldCry;
        }

        // Any outstanding stopCry request keeps the character from crying, whatever shouldCry and
        // canCry say.
        bool _new = shouldCry && canCry && stopCryNumber == 0;
        _s.crying = _new;
        // The first run always assigns state, so the initial cry decision reaches the animation
        // tree.
        if (_new != _state.crying || firstSetupCry) {
            state = _s;
        }
        firstSetupCry = false;

        currentImmediateCry = defaultImmediateCry;
        currentMinWaitCry = defaultMinWaitCry;
        currentMaxWaitCry = defaultMaxWaitCry;
        currentMinCry = defaultMinCry;
        currentMaxCry = defaultMaxCry;
        currentMinCryAfterPause = defaultMinCryAfterPause;
        currentMaxCryAfterPause = defaultMaxCryAfterPause;

        // firstSetupCry is already false here, so setupCry schedules a timer instead of calling
        // changeCry(-1) again.
        setupCry(true);
    }

    protected bool crySetup = false;
    public bool canChangeCryAutomatically = true;

	/// <summary>
	/// Indexes 0, 1 and 2 select illness1, illness2 or illness3 along with illness; any other value
	/// clears them all. State is assigned only when one of the four compared flags changes, so
	/// clearing curingIllness alone triggers no update.
	/// </summary>
	public void setupIllness(int illness)
	{
		State _s = state;
		_s.illness1 = _s.illness2 = _s.illness3 = _s.illness = _s.curingIllness = false;
		switch (illness)
		{
			case 0: _s.illness1 = _s.illness = true; break;
			case 1: _s.illness2 = _s.illness = true; break;
			case 2: _s.illness3 = _s.illness = true; break;
		}
		if (_s.illness1 != state.illness1 ||
			_s.illness2 != state.illness2 ||
			_s.illness3 != state.illness3 ||
			_s.illness != state.illness)
		{
			state = _s;
		}
	}

    protected bool nextShouldCry = false;
    [HideInInspector]
    public int stopCryNumber = 0;
    /// <summary>
    /// Callback type used by stopCry.
    /// </summary>
    public delegate void Action();

    Action stopCryAction = null;
    /// <summary>
    /// Returns before Start has linked generateChildren. crySetup blocks re-entry while this runs.
    /// </summary>
    protected void setupCry(bool stopFast = true) {
        if (generateChildren == null) return; //start is not passed yet

        if (crySetup) { 
            return;
        }
        crySetup = true;

        CancelInvoke("setupCryFast");
        CancelInvoke("setupCry");

        bool _new = shouldCry && canCry;
        // The first setup decides immediately instead of waiting a random delay.
        if (firstSetupCry) {
            crySetup = false;
            changeCry(-1);
            return;
        }

        // The next decision flips the current one: it is true only when the character is not set
        // to cry now, is allowed to, has no stop requests and is outside a sleep period.
        nextShouldCry = !_new && canCry && stopCryNumber == 0 && !currentSleep;

        float time = 0;
        // While set to cry, the next change comes after the cry-length range (300–1800 s by
        // default) and nextShouldCry is false, so the cry ends then; otherwise the wait range is
        // used.
        if (_new) {
            time = getTime(currentMinCry, currentMaxCry);
        } else {
            time = getTime(currentMinWaitCry, currentMaxWaitCry);
        }


        changeCry(time);
        crySetup = false;
        return;
    }

    protected bool sleepCoroutine = false;
    protected bool goChangeSleep = false;
    /// <summary>
    /// Started once by initAll, it calls setupSleep every setupSleepRescanTime seconds for as long
    /// as the object runs coroutines.
    /// </summary>
    protected IEnumerator setupSleepContinue() {
        while (true) {
            yield return new WaitForSeconds(setupSleepRescanTime);
            setupSleep();
        }
    }

    /// <summary>
    /// Nested stop requests are counted. Only the first one schedules setupStopCry after a random
    /// delay in [min, max) and keeps its callback; later ones run their callback immediately. Each
    /// request is released by a matching canStartCry.
    /// </summary>
    public void stopCry(float min, float max, Action whenStopCry = null) {
        stopCryNumber++;
        if (stopCryNumber > 1) {
            if (whenStopCry != null) {
                whenStopCry();
            }
            return;
        }
        stopCryAction = whenStopCry;
        float time = (float)random.NextDouble() * (max - min) + min;
        Invoke("setupStopCry", time);
    }

    public void cancelStopCry() {
        CancelInvoke("setupStopCry");
    }

    /// <summary>
    /// Same counting as above, but the first request stops crying at once.
    /// </summary>
    public void stopCry() {
        stopCryNumber++;
        if (stopCryNumber > 1) {
            return;
        }
        setupStopCry();
    }

    /// <summary>
    /// Runs the stored callback once, then disables crying. The canCry and shouldCry setters
    /// schedule doChangeCry, but that change evaluates to not crying while stopCryNumber is above
    /// zero.
    /// </summary>
    protected void setupStopCry() {
        if(stopCryAction != null) stopCryAction();
        stopCryAction = null;

        canCry = false;
        shouldCry = false;
        nextShouldCry = false;
        if (state.crying) {
            _state.crying = false;
            state = _state;
        }

        // Cancels a pending canCryAtNextFrame so it cannot turn crying back on.
        stopCanCryAtNextFrame();
    }


    /// <summary>
    /// Only the release that brings the count back to zero acts: it cancels a delayed stop that has
    /// not fired yet, and if not crying it re-enables canCry one frame later.
    /// </summary>
    public void canStartCry() {
        stopCryNumber--;
        if (stopCryNumber > 0) {
            return;
        }


        CancelInvoke("setupStopCry");
        stopCryAction = null;

        if (!state.crying) {
            canCryAtNextFrame();
            shouldCry = false;
        }
    }

    /// <summary>
    /// Delay of the pending doChangeSleep timer, or -1 after an immediate change.
    /// </summary>
    protected float sleepTime = -1;
    protected float nextSleepTime = -1;
    /// <summary>
    /// Returns before Start has linked generateChildren, and starts the coroutine only when one is
    /// not already running.
    /// </summary>
    protected void setupSleep() {
        if (generateChildren == null) return; //start is not passed yet

        if (!sleepCoroutine) {
            StartCoroutine(setupSleepCoroutine());
        }
    }

    /// <summary>
    /// A negative time applies the change now. Otherwise a pending timer is replaced only if the
    /// new delay is shorter, none is recorded, or force is set; for example, with 40 s pending, 25
    /// s replaces it but 60 s is ignored.
    /// </summary>
    protected void changeSleep(float time, bool force = false) {
        goChangeSleep = true;
        if (time < 0) {
            sleepTime = -1;
            CancelInvoke("doChangeSleep");
            doChangeSleep();
            return;
        }

        if (time < sleepTime || sleepTime < 0 || force) {
            sleepTime = time;
            CancelInvoke("doChangeSleep");
            Invoke("doChangeSleep", sleepTime);
        }
    }

    /// <summary>
    /// Applies the sleep decision, wakes the cry cycle on waking up, informs the quilt, and starts
    /// the next sleep evaluation.
    /// </summary>
    protected void doChangeSleep() {
        goChangeSleep = false;
        if (!inSleepNow) {
            sleepNowActived = false;
        }

        State _s = state;
        // The character sleeps during a sleep period or while sleepNow forces it.
        bool _new = currentSleep || inSleepNow;
        bool wakingUp = _state.sleeping && !_new;
        _s.sleeping = _new;
        if (_new) {
            _s.crying = false;
        }

        // On waking up the cry cycle is rescheduled, and startCryAfterSleeping may allow an
        // immediate cry.
        if (wakingUp) {
            setupCry(true);
            if (AnimationBoolean.staticEvaluation(false, startCryAfterSleeping, this)) {
                canCryNow();
            }
        }

        // The first run always assigns state; skipStateUpdate writes _state directly to avoid
        // assigning state again while the state setter is running.
        if (_new != _state.sleeping || firstSetupSleep) {
            if (skipStateUpdate) {
                _state = _s;
            } else {
                state = _s;
            }
        }

        quiltState.characterBase = this;
        quiltState.sleeping = _new;
        firstSetupSleep = false;

        currentMaxSleepingTollerance = defaultMaxSleepingTollerance;
        currentMinSleepingAfterPause = defaultMinSleepingAfterPause;
        currentMaxSleepingAfterPause = defaultMaxSleepingAfterPause;

        setupSleep();
    }

    /// <summary>
    /// Sleeping is reported when the clock is in neither the day nor the night window, or when
    /// currentSleeping forces it; when canSleep is false it is never reported.
    /// </summary>
    protected bool currentSleep {
        get {
            bool day = generateChildren.inTime(startDay, stopDay, false);
            bool night = generateChildren.inTime(startNight, stopNight, false);
            return (!(day || night) || currentSleeping) && canSleep;
        }
    }

    /// <summary>
    /// Works out when the next sleep change should happen. The sleepCoroutine flag is cleared in
    /// each branch so that setupSleep can start it again.
    /// </summary>
    protected IEnumerator setupSleepCoroutine() {
        sleepCoroutine = true;
        CancelInvoke("setupSleepFast");
        CancelInvoke("setupSleep");
        // prevSleeping is read before currentSleeping is cleared, so it can include a forced
        // sleep.
        bool prevSleeping = currentSleep;

        CancelInvoke("setupSleep"); //ogni rescan resetta l'orario di funzionamento e riprogramma il setupSleep
        CancelInvoke("setupSleepFast");
        currentSleeping = false;
        // When the schedule and the current state disagree, it waits one frame before acting.
        if (!firstSetupSleep && prevSleeping != state.sleeping) {
            yield return 0;
        }

        if (firstSetupSleep) {
            sleepCoroutine = false;
            changeSleep(-1, false);
        } else {
            // When the state already matches the schedule, the next change is aimed at the next
            // window boundary: the end of the current window, or the start of the next one.
            if (prevSleeping == state.sleeping) {
                bool day = generateChildren.inTime(startDay, stopDay, false);
                bool night = generateChildren.inTime(startNight, stopNight, false);
                float max = 0;

                if (day) {
                    max = stopDay;
                } else if (night) {
                    max = stopNight;
                } else if (generateChildren.inTime(stopNight, startDay, false)) {
                    max = startDay;
                } else {
                    max = startNight;
                }

                // A boundary that has already passed wraps by a day scaled by timeSpeed; for
                // example, with max 3600, now 82800 and timeSpeed 1, left is -79200 + 86400 =
                // 7200.
                float left = max - generateChildren.getSeconds(false);
                if(left < 0) left += (24 * 3600) * generateChildren.timeSpeed();
                // The boundary timer is scheduled only when no change is already pending, and it
                // lands at a random point up to the tolerance (300 s by default) past the
                // boundary.
                if (!goChangeSleep) {
                    changeSleep(getTime(left, currentMaxSleepingTollerance + left));
                }
                sleepCoroutine = false;
            } else {
                // When the state and the schedule disagree, the change comes within 0 to the
                // tolerance.
                changeSleep(getTime(0, currentMaxSleepingTollerance));
                sleepCoroutine = false;
            }
        }
    }
    
    /// <summary>
    /// Starts a nap. It temporarily forces canSleep, currentSleeping and inSleepNow so that the
    /// immediate doChangeSleep puts the character to sleep, then restores them. The final forced
    /// changeSleep replaces any timers the canSleep setter scheduled, so the next sleep check comes
    /// after 450–900 s.
    /// </summary>
    public void sleepNow() {
        if (_state.sleeping || sleepNowActived) {
            return;
        }
        startedSleepNow = true;
        sleepNowActived = true;
        inSleepNow = true;
        _state.awake = false;
        bool cs = canSleep;
        bool csh = currentSleeping;
        canSleep = true;
        currentSleeping = true;
        changeSleep(-1, false);
        canSleep = cs;
        currentSleeping = csh;
        changeSleep(getTime(currentDaySleepingMin, currentDaySleepingMax), true);
        inSleepNow = false;

        quiltState.characterBase = this;
        quiltState.sleeping = true;
    }

    /// <summary>
    /// An immediate re-evaluation runs with inSleepNow false, so it clears sleepNowActived and
    /// sleeping follows the normal schedule again.
    /// </summary>
    public void exitSleepNow() {
        if (sleepNowActived) {
            changeSleep(-1, false);
        }

        if (quiltState != null) _state.quiltUp = !quiltState.expanded;
        startedSleepNow = false;
    }


    public void canCryNow() {
        canCryNow(false);
    }

    /// <summary>
    /// With probability currentImmediateCry (0.2 means 20%), sets shouldCry when not crying and
    /// allowed; unless fast is true, the change is applied at once.
    /// </summary>
    protected void canCryNow(bool fast) {
        if (currentImmediateCry > 0) {
            float prob = (float)random.NextDouble();
            if (prob < currentImmediateCry) {
                if (!state.crying && canCry) {
                    shouldCry = true;
                    if (!fast) {
                        changeCry(-1);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Runs once, only after initialize and startSetup while enabled. It builds a fresh state,
    /// starts the cry and sleep cycles, sets up every animation node and resets the character's
    /// animations.
    /// </summary>
    public void initAll() {
        if (initialized) {
            return;
        }

        if(!initializeDone) {
            return;
        }

        if (!startSetupDone) {
            return;
        }

        if (!enabled) return; //inizializzo tutto solo quando sono enabled

        initialized = true;
        _state = _oldState = new State(this);
        setupCry(true);
        setupSleep();
        updateState(true);

        nurseryMovements.stop();
        // firstAnimation stays set only until the next updateState, because firstSetup is false by
        // then.
        _state.firstAnimation = true;
        foreach (CharacterComplexAnimation c in baseAnimation.GetComponentsInChildren<CharacterComplexAnimation>()) {
            c.setup(this);
        }
        baseAnimation.setup(this);
        character.resetAnimations(true);

        guiInfo = GetComponentInParent<GUIInfo>();
        StartCoroutine(setupSleepContinue());
        firstSetup = false;
    }

    public override void initialize(Character _character) {
        character = _character;
        initializeDone = true;
        initAll();
    }

    /// <summary>
    /// Appends the next animation from the tree without restarting it.
    /// </summary>
    public override void requestAnimation() {
        if (initialized && enabled) {
            updateState();
        }
    }

    /// <summary>
    /// When skipReset evaluates false (its default here), the tree restarts; otherwise the nodes
    /// are only told that the state changed.
    /// </summary>
    protected void tryUpdateState() {
        if(!AnimationBoolean.staticEvaluation(false, skipReset, this)) {
            updateState(true);
        } else {
            baseAnimation.BroadcastMessage("animationSameWithStateChanged", SendMessageOptions.DontRequireReceiver);
        }
    }
        
    /// <summary>
    /// A restart resets the tree and swaps the animation in the character's stack; otherwise the
    /// state is marked terminated and the next name from the tree is appended.
    /// </summary>
    protected void updateState(bool restart = false) {
        if (!initialized || !enabled) {
            return;
        }

        if (resetAtNext) {
            restart = true;
        }

        if (restart) {
            baseAnimation.reset();
        } else {
            _state.terminated = true;
        }

        if (!firstSetup) {
            _state.firstAnimation = false;
        }

        baseAnimation.BroadcastMessage("animationChange", SendMessageOptions.DontRequireReceiver);
        if (character != null) {
            if (restart) {
                character.changeAnimationInStack();
            } else {
                // getAnimation returns null once the tree's enumerator is exhausted, and that
                // value is passed to the character as is.
                string anim = baseAnimation.getAnimation();
                character.appendAnimationOnce(anim, currentTransitionTime);
            }
        }

		currentTransitionTime = defaultTransitionTime;

        if (_state.touched > 0 && !restart) {
            _state.touched--;
        }
        // After a restart, the one-shot high-chair result flags are cleared.
        if (restart) {
            resetAnimationState();
        }
    }

    /// <summary>
    /// Called on every enable; initAll still runs only once.
    /// </summary>
    protected void OnEnable() {
        startSetup();
    }

    protected void OnDisable() {
    }

    public void startSetup() {
        startSetupDone = true;
        initAll();
    }

    /// <summary>
    /// Writes _state directly, so no mirroring or animation update follows.
    /// </summary>
    public void resetAnimationState() {
        _state.highChairFeedAccepted = false;
        _state.highChairFeedRefused = false;
        _state.highChairFeedWater = false;
        _state.highChairFeedKeys = false;
        _state.highChairFeedBall = false;
        _state.highChairFeedRattle01 = false;
        _state.highChairFeedRattle02 = false;
		_state.highChairFeedCar = false;
    }
}

/// <summary>
/// A node in the animation tree that yields animation names. Its enumerators persist across calls,
/// so each getAnimation call continues where the previous one stopped until reset builds new ones.
/// </summary>
public abstract class CharacterComplexAnimation : MonoBehaviour {
    public CharacterComplexAnimation transition;
    public AnimationBoolean doTransition;
    public AnimationBoolean doReset;
    public AnimationBoolean doResetTransition;
    public AnimationBoolean propagateReset;
    public string animationReference = string.Empty;

    public bool loop = false;
    public bool invertDoTransition = false;

    protected CharacterBase characterBase;

    protected IEnumerator<string> enumerator;
    protected IEnumerator<string> baseEnumerator;

    protected bool firstReset = true;
    protected bool transitionPlayed = false;
    protected bool propagate = false;


    public virtual bool isActive {
        get; protected set;
    }

    /// <summary>
    /// firstReset is still true here, so reset always builds the enumerators.
    /// </summary>
    public void setup(CharacterBase c) {
        characterBase = c;
        onSetup();
        reset();
    }

	/// <summary>
	/// Enumerators are rebuilt only on the first reset or when doReset holds. propagate is kept for
	/// subclasses to read in onReset.
	/// </summary>
	public virtual void reset() {
        if(firstReset || AnimationBoolean.staticEvaluation(true, doReset, characterBase)) {
            enumerator = this.animations().GetEnumerator();
            baseEnumerator = this.baseAnimations().GetEnumerator();
        }
        if(AnimationBoolean.staticEvaluation(true, doResetTransition, characterBase) && transition != null) {
            transition.reset();
        }

        isActive = false;
        propagate = AnimationBoolean.staticEvaluation(true, propagateReset, characterBase);

        onReset();
        transitionPlayed = false;
        firstReset = false;
	}

    protected virtual void onSetup() {

    }

    protected virtual void onReset() {

    }

    /// <summary>
    /// Returns the next name, or null once the sequence ends; it does not restart by itself.
    /// </summary>
    public string getAnimation() {
        if(enumerator == null) {
            enumerator = animations().GetEnumerator();
        }
        if(!enumerator.MoveNext()) return null;
        return enumerator.Current;
    }

    protected string getBaseAnimation() {
        if(baseEnumerator == null) {
            baseEnumerator = baseAnimations().GetEnumerator();
        }
        if(!baseEnumerator.MoveNext()) return null;
        return baseEnumerator.Current;
    }

    /// <summary>
    /// Stops at the first null. It shares the node's enumerator, so a later call continues after
    /// what an earlier partial read consumed.
    /// </summary>
    public IEnumerable<string> getAnimations() {
        while(true) {
            string anim = getAnimation();
            if(anim != null) {
                yield return anim;
            }
            else {
                yield break;
            }
        }
    }

    protected IEnumerable<string> getBaseAnimations() {
        while(true) {
            string anim = getBaseAnimation();
            if(anim != null) {
                yield return anim;
            }
            else {
                yield break;
            }
        }
    }

    /// <summary>
    /// A non-empty str is yielded as the only name; otherwise the child node's remaining names are
    /// yielded.
    /// </summary>
    protected IEnumerable<string> processAnimation(CharacterComplexAnimation anim, string str = null) {
        if(str == null || str == string.Empty) {
            foreach(string s in anim.getAnimations()) {
                yield return s;
            }
        }
        else {
            yield return str;
        }
    }

    /// <summary>
    /// Finds the CharacterBase among the parents on first use if setup has not provided one.
    /// </summary>
    protected bool fastEvaluation(AnimationBoolean boolean, bool std = false) {
        if(characterBase == null) {
            characterBase = GetComponentInParent<CharacterBase>();
        }
        return AnimationBoolean.staticEvaluation(std, boolean, characterBase);
    }

    /// <summary>
    /// Because this is an iterator, isActive is set only when enumeration starts, not when the
    /// method is called.
    /// </summary>
    public IEnumerable<string> baseAnimations() {
        isActive = true;
        bool doTrans = AnimationBoolean.staticEvaluation(invertDoTransition, doTransition, characterBase);
        // With invertDoTransition, both the default value and the result are inverted.
        if (invertDoTransition) {
            doTrans = !doTrans;
        }

        // The transition is skipped for the character's first animation; transitionPlayed is set
        // even when no transition node is assigned.
        if(doTrans && !AnimationBoolean.firstAnimation(characterBase)) {
            if(transition != null) {
                foreach(string anim in transition.getAnimations()) {
                    yield return anim;
                }
            }
            transitionPlayed = true;
        }
    }

    public virtual IEnumerable<string> animations() {
        return baseAnimations();
    }

    /// <summary>
    /// Reports animationReference to parent objects, unless it is empty.
    /// </summary>
    protected virtual void animationEnded() {
        if(animationReference == string.Empty) return;
        SendMessageUpwards("highLevelAnimationEndedUp", animationReference, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// Plays one child animation, chosen by growth event name; eventList and animationList are parallel
/// arrays matched by index.
/// </summary>
public class CharacterComplexAnimationGrowthEvent : CharacterComplexAnimation {
    public CharacterComplexAnimation baseAnimation;
    public string[] eventList;
    public CharacterComplexAnimation[] animationList;

    protected CharacterComplexAnimation currentAnimation = null;
    protected bool swapped = false;
    protected bool skipSwapping = false;

    /// <summary>
    /// Sets up every child before the first reset; the base animation is the default choice.
    /// </summary>
    protected override void onSetup() {
        baseAnimation.setup(characterBase);
        foreach(CharacterComplexAnimation p in animationList) {
            p.setup(characterBase);
        }
        if(currentAnimation == null) {
            currentAnimation = baseAnimation;
        }
    }

    /// <summary>
    /// Children are reset only when propagateReset held at this node's reset.
    /// </summary>
    protected override void onReset() {
        if(!propagate) return;
        if(currentAnimation == null) {
            currentAnimation = baseAnimation;
        }
        foreach(CharacterComplexAnimation p in animationList) {
            p.reset();
        }
        baseAnimation.reset();
    }

    /// <summary>
    /// Names not in eventList are ignored. Setting swapped makes the running animations() loop drop
    /// the current sequence at its next step.
    /// </summary>
    protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		int i = Array.IndexOf(eventList, evt.name);
        if(i >= 0) {
            currentAnimation = animationList[i];
            swapped = skipSwapping;
        }
    }

    /// <summary>
    /// Yields this node's base names first, then the current child's names. A swap stops the
    /// current child early. A child that finished on its own is reset so the next pass starts it
    /// again, and with loop the passes repeat.
    /// </summary>
    public override IEnumerable<string> animations() {
        foreach(string s in getBaseAnimations()) {
            yield return s;
        }

        swapped = false;
        do {
            // The child's getAnimations shares its persistent enumerator, which is why the reset
            // below is needed before the child can be replayed.
            IEnumerator<string> e = currentAnimation.getAnimations().GetEnumerator();
            while(!swapped && e.MoveNext()) {
                yield return e.Current;
            }
            if(!swapped) currentAnimation.reset();
            swapped = false;
        } while(loop);
    }
}
