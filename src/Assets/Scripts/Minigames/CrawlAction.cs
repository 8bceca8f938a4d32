/*
 * Runs a crawling minigame around a play animation. The forward end fades, places the child at a
 * random target and starts animate. animate scrubs a clip by hand and halts it at random falling
 * points until a drag completes each one. waitPause is called at each step; it holds everything
 * while terminateSlides is set and shifts the game clock by the pause. OnGUI draws a bar with
 * progress and time indicators, and either reaching gameFinishPartLength or passing gameLength
 * sends the back stack back. The reverse start runs stop, which fades, returns the child to
 * backTarget and restores the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CrawlAction : MonoBehaviour {
    public GameObject[] hideObjects;
    public GameObject[] showObjects;
    public float fadeTime = 1.0f;
    public float initialWait = 2.0f;
    public Transform child;
    public Transform[] targets;
    public Transform backTarget;
    public FullscreenFade fadeCamera;
    public Ciuccio[] ciucci;
    public string animationName;
    public Animation anim;
    public Texture bar;
    public Texture babyIndicator;
    public Texture timeIndicator;
    public float barSize = 0.1f;
    public float barPosition = 0.8f;
    public float realIndicatorWidthStartMultiplier;
    public float realIndicatorWidthStopMultiplier = 1.0f;
    public float gameLength = 120;
    public float minimumInitialWaitForFalling = 10;
    public float maximumInitialWaitForFalling = 20;
    public float minimumWaitForFalling = 10;
    public float maximumWaitForFalling = 20;
    public int minimumFallings = 10;
    public int maximumFallings = 15;
    public int maximumFallingsPerTime = 3;
    public float gamePartLength = 0.95f;
    public float gameFallPartLength = 0.9f;
    public float gameBarLength = 1.0f;
    public float gameFinishPartLength = 0.95f;
    public float firstFallingWaitTime = 1.0f;
    public float nextFallingWaitTime = 1.0f;
    public float restartWait = 1.0f;
    public float waitAtEnd = 1.0f;
    public float speed = 1.0f;
    public float interpolationSpace = 1.0f;
    public float interpolationTime = 1.0f;
    public CrawlDragAction action;
    public InputSpecialization input;
    public PlayAnimationUse playAnimation;
    public ObjectiveCrawling objective;
    public BarDragInfo[] bars;
    public HelpAction helpAction;
    public HelpSlides slides;
    public string objectsDataString;
    public InputObject[] inputs;
    /// <summary>
    /// Nothing in this class sets it; while it is true, every waitPause call holds the game and
    /// pauses the character.
    /// </summary>
    [HideInInspector]
    public bool terminateSlides = false;

    public GameObject bookBar;
    public MyButton bookButton;
    public DragAnimation[] bookCloseAnimations;
    public DragAnimation[] bookOpenAnimations;

    /// <summary>
    /// Shared by the target choice in start and the falling schedule in animate.
    /// </summary>
    protected System.Random r = new System.Random();
    protected InputStack inputStack;
    /// <summary>
    /// The running start or stop coroutine, kept so the next one can stop it first.
    /// </summary>
    protected IEnumerator currentAnimation;
    /// <summary>
    /// True outside a run; while it holds, waitPause leaves the bars hidden.
    /// </summary>
    protected bool ended = true;
    protected bool showBars;
    protected Rect barRect, indicatorRect;
    protected float indicatorMinX, indicatorMaxX;
    /// <summary>
    /// Game clock origin; waitPause pushes it later by each pause, so elapsed game time in OnGUI
    /// and animate leaves out paused time.
    /// </summary>
    protected float startTimeOfGame;
    /// <summary>
    /// Normalized clip time last sampled in animate, drawn by OnGUI as the baby indicator.
    /// </summary>
    protected float currentPosition;
    /// <summary>
    /// Guards the return to the back stack so it is requested once per run, whether by finishing or
    /// by timing out.
    /// </summary>
    protected bool canGoBack;
    protected bool success;
    protected BackStack backStack;
    protected ObjectsData objectsData;
    protected bool gameStarted = false;
    protected CharacterBase characterBase;
    /// <summary>
    /// Set when this run counted toward an unmet objective; consumed by the reverse end to snap the
    /// book animations and click the book button.
    /// </summary>
    protected bool completedObjective = false;
    protected Character character;

    /// <summary>
    /// Lays out the bar in pixels from the screen height and texture aspect ratios. Example: a
    /// 1920x1080 screen with barSize 0.1 and barPosition 0.8 gives a 108-pixel-high bar with its
    /// top at 810; a 4:1 bar texture makes it 432 wide, starting at x 744.
    /// </summary>
    protected void Start() {
        float barHeight = barSize * Screen.height;
        float barY = barPosition * Screen.height - barHeight / 2;
        float barScreenRatio = (((float)bar.width)/((float)bar.height));
        float barRealWidth = barScreenRatio * barHeight;
        float barX = ((float)Screen.width / 2 - barRealWidth/2);
        float indicatorScreenRatio = (((float)babyIndicator.width) / ((float)babyIndicator.height));
        float indicatorRealWidth = indicatorScreenRatio * barHeight;
        float indicatorX = ((float)Screen.width / 2);
        // These give indicatorMinX = barX + startWidth/2 and indicatorMaxX = barX + barWidth -
        // stopWidth/2. Example: with the bar above, a square indicator (108 wide) and multipliers
        // 0 and 1, the indicator's left edge runs from 744 to 1122.
        float realIndicatorStartWidth = barHeight / babyIndicator.height * realIndicatorWidthStartMultiplier * babyIndicator.width;
        float realIndicatorStopWidth = barHeight / babyIndicator.height * realIndicatorWidthStopMultiplier * babyIndicator.width;
        float realIndicatorStartHalfWidth = (barRealWidth - realIndicatorStartWidth) / 2;
        float realIndicatorStopHalfWidth = (barRealWidth - realIndicatorStopWidth) / 2;
        indicatorMinX = indicatorX - realIndicatorStartHalfWidth;
        indicatorMaxX = indicatorX + realIndicatorStopHalfWidth;
        barRect = new Rect(barX, barY, barRealWidth, barHeight);
        indicatorRect = new Rect(indicatorX, barY, indicatorRealWidth, barHeight);
        // The back stack serves the return at the end of a run; objectsData holds the first-time
        // help flag; inputStack serves the input toggling in endPlayAnimationUse.
        backStack = BackStack.getBackStack();
        SwapScene scene = SwapScene.GetScene(transform);
        objectsData = scene.data[objectsDataString].data as ObjectsData;
        inputStack = scene.inputStack;
    }

    /// <summary>
    /// Switches between play (show true) and normal mode. It toggles the two object groups in
    /// opposite ways and enables input and slides while playing, with the help action off. It
    /// always stops any running slide show.
    /// </summary>
    protected void setup(bool show) {
        foreach (GameObject g in hideObjects) {
            g.SetActive(!show);
        }

        foreach (GameObject g in showObjects) {
            g.SetActive(show);
        }

        input.enabled = show;
        helpAction.actived = !show;
        slides.actived = show;
        slides.stop();
    }

    /// <summary>
    /// Ramps fadeCamera.factor linearly to 1 (fadeIn) or to 0 over fadeTime, one step per frame;
    /// the first write lands on the next frame. Example: fadeTime 1, fading out, 0.25 s in gives
    /// 0.75.
    /// </summary>
    protected IEnumerator fade(bool fadeIn = true) {
        float startTime = Time.time;
        while (true) {
            yield return null;
            float f = Mathf.Clamp((Time.time - startTime) / fadeTime, 0.0f, 1.0f);
            if (!fadeIn) {
                f = Mathf.Clamp(1.0f - f, 0.0f, 1.0f);
            }
            fadeCamera.factor = f;
            if (f >= 1.0f && fadeIn || f <= 0.0f && !fadeIn) {
                break;
            }
        }
    }

    /// <summary>
    /// The forward end starts a run: it disables inputs, then start replaces any running start or
    /// stop. The reverse end restores inputs. If the run met an objective, it snaps the book
    /// animations and clicks the book button, then clears the flag so this happens once.
    /// </summary>
    protected void endPlayAnimationUse(bool reverse) {
        if (!reverse) {
            inputStack.disableInputs(inputs, true);
            if (currentAnimation != null) {
                StopCoroutine(currentAnimation);
            }
            currentAnimation = start();
            StartCoroutine(currentAnimation);
        } else {
            inputStack.enableInputs();
            if (completedObjective) {
                foreach (DragAnimation animation in bookCloseAnimations) {
                    animation.expandFast(false, true);
                }
                foreach (DragAnimation animation in bookOpenAnimations) {
                    animation.expandFast(true, true);
                }
                bookBar.SendMessage("ButtonClicked", bookButton.gameObject);
                completedObjective = false;
            }
        }
    }

    protected void startPlayAnimationUse(bool reverse) {
        // animate was started by name, so only the string form of StopCoroutine halts it; this
        // happens in either direction, and reverse also launches stop.
        StopCoroutine("animate");
        if (reverse) {
            if (currentAnimation != null) {
                StopCoroutine(currentAnimation);
            }
            currentAnimation = stop();
            StartCoroutine(currentAnimation);
        }
    }

    /// <summary>
    /// Resets the per-run flags and cancels a pending return from an earlier run before anything
    /// else happens.
    /// </summary>
    protected IEnumerator start() {        
        StopCoroutine("goBackLater");
        gameStarted = false;
        showBars = false;
        canGoBack = true;
        success = false;
        ended = false;
        foreach (Ciuccio c in ciucci) {
            c.delete();
        }
        // The child is moved while the fade factor sits at 1; the fade back to 0 runs after
        // animate is under way.
        yield return StartCoroutine(fade(true));
        // The upper bound of Next is exclusive, so each target is equally likely.
        Transform target = targets[r.Next(0, targets.Length)];
        child.parent = target;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        foreach (BarDragInfo bar in bars) {
            bar.instantExpansion(false);
        }
        setup(true);
        // The slides open on their own only on the first run; the flag is saved through change so
        // later runs skip them.
        if (!objectsData.helpCrawlDone) {
            objectsData.helpCrawlDone = true;
            objectsData.change();
            slides.ButtonClicked();
        }
        StopCoroutine("animate");
        StartCoroutine("animate");
        yield return StartCoroutine(fade(false));
    }

    /// <summary>
    /// Writes the crawl flags into the character state and assigns it back. Up and down together
    /// select crawlingUpDown, and only one of them selects that direction. With neither, all three
    /// are cleared. Example: (true, true, true) sets crawling and crawlingUpDown only.
    /// </summary>
    protected void changeState(bool crawling, bool crawlingUp, bool crawlingDown, bool crawlingStop = false) {
        if (characterBase == null) {
            characterBase = child.GetComponentInChildren<CharacterBase>();
        }
        CharacterBase.State state = characterBase.state;
        state.crawling = crawling;
        state.crawlingDown = (!crawlingUp && crawlingDown);
        state.crawlingUp = (crawlingUp && !crawlingDown);
        state.crawlingUpDown = (crawlingUp && crawlingDown);
        state.crawlingStop = crawlingStop;
        characterBase.state = state;
    }

    /// <summary>
    /// Applies the state, then waits time seconds through waitPauseForTime.
    /// </summary>
    protected IEnumerator changeState(float time, bool crawling, bool crawlingUp, bool crawlingDown, bool crawlingStop = false) {
        changeState(crawling, crawlingUp, crawlingDown, crawlingStop);
        yield return StartCoroutine(waitPauseForTime(time));
    }

    /// <summary>
    /// Measured on Time.time from entry, so seconds spent paused inside waitPause count toward
    /// time; waitPause runs at least once.
    /// </summary>
    protected IEnumerator waitPauseForTime(float time) {
        float initialTime = Time.time;
        do {
            yield return StartCoroutine(waitPause());
        } while (Time.time - initialTime < time);
    }

    /// <summary>
    /// Blocks while terminateSlides is true, pausing the character and hiding the bars. Afterwards
    /// the bars come back only if the run has not ended. A real pause also moves startTimeOfGame
    /// later by its length; example: a 5 s pause shifts it 5 s.
    /// </summary>
    protected IEnumerator waitPause() {
        float currentTime = Time.time;
        showBars = false;
        bool waited = false;
        if (character == null) {
            character = child.GetComponentInChildren<Character>();
        }
        while (terminateSlides) {
            character.pause = true;
            waited = true;
            yield return null;
        }
        showBars = !ended;
        if (waited) {
            startTimeOfGame += Time.time - currentTime;
            character.pause = false;
        }
    }

    /// <summary>
    /// Cubic ease-in up to T = interpolationTime, then a slope-1 line. With D = interpolationSpace,
    /// the cubic starts at 0 with slope 0 and reaches D with slope 1 at t = T, and t - (T - D)
    /// carries on without a jump. Example: T 1, D 0.5 gives S 0 and I 0.5, so 0.5t² up to t 1, then
    /// t - 0.5.
    /// </summary>
    protected float interpolate(float t) {
        float T2 = interpolationTime * interpolationTime;
        float T3 = interpolationTime * T2;
        float S = (interpolationTime - 2 * interpolationSpace) / T3;
        float I = (3 * interpolationSpace - interpolationTime) / T2;
        float T22 = t * t;
        float T32 = t * T22;
        if (t < interpolationTime) {
            return S * T32 + I * T22;
        }
        else {
            return t - (interpolationTime - interpolationSpace);
        }
    }

    protected IEnumerator animate() {
        // Speed 0 keeps the clip from advancing on its own; each frame sets normalizedTime and
        // calls Sample instead.
        AnimationState state = anim[animationName];
        state.speed = 0;
        state.time = 0;
        anim.Play(animationName);
        anim.Sample();
        currentPosition = 0;
        List<float> fallingTimes = new List<float>();
        // Falling times are clip seconds. The first lies in [minimumInitialWaitForFalling,
        // maximumInitialWaitForFalling), and each later one adds a gap in [minimumWaitForFalling,
        // maximumWaitForFalling). Generation stops at gameFallPartLength of the clip length.
        float fallingTime = ((float) r.NextDouble()) * (this.maximumInitialWaitForFalling - this.minimumInitialWaitForFalling) + minimumInitialWaitForFalling;
        while (fallingTime < state.length * gameFallPartLength) {
            fallingTimes.Add(fallingTime);
            fallingTime += ((float)r.NextDouble()) * (this.maximumWaitForFalling - this.minimumWaitForFalling) + minimumWaitForFalling;
        }
        // Each falling time starts with one falling. Extras go to random times until the drawn
        // total is reached (Next excludes maximumFallings) or the pool empties. An index leaves
        // the pool once its count reaches maximumFallingsPerTime. Example: 4 times, total 10 and
        // cap 3 add 6 extras. A total not above the count adds none.
        List<int> addableFallingTimes = Enumerable.Range(0, fallingTimes.Count()).ToList();
        int fallingTimesToAdd = r.Next(minimumFallings, maximumFallings) - fallingTimes.Count();
        List<int> fallingTimesCount = Enumerable.Repeat(1, fallingTimes.Count()).ToList();
        for (int i = 0; i < fallingTimesToAdd && addableFallingTimes.Count() > 0; i++) {
            int randomIndex = addableFallingTimes[r.Next(0, addableFallingTimes.Count())];
            int modifiedCurrent = ++fallingTimesCount[randomIndex];
            if (modifiedCurrent >= maximumFallingsPerTime) {
                addableFallingTimes.Remove(randomIndex);
            }
        }
        showBars = true;
        // Shows the bars with the child in the crawl-stop pose before play begins.
        changeState(true, false, false, true);
        characterBase.setupAnimationNow(false);
        // Covers the fade-out that start runs alongside, plus initialWait, before the game clock
        // starts.
        yield return new WaitForSeconds(this.initialWait + this.fadeTime);
        startTimeOfGame = Time.time;
        gameStarted = true;
        changeState(true, false, false);
        float startTime = Time.time;
        int currentFallingTime = 0;
        float normalizedTimeDone = 0;
        while (true) {
            // waitPause shifts startTimeOfGame by any pause; shifting startTime by the same amount
            // keeps the clip from jumping ahead afterwards.
            float pausedFrom = startTimeOfGame;
            yield return StartCoroutine(waitPause());
            startTime += startTimeOfGame - pausedFrom;
            float t = Time.time - startTime;
            // normalizedTimeDone holds where the clip stood at the last restart, so each restart
            // eases in again from there.
            state.normalizedTime = normalizedTimeDone + interpolate(t * speed);
            int fallingsToDo = 0;
            // Once the clip passes the next falling time, it is pulled back to exactly that time
            // and that time's falling count is taken.
            if (currentFallingTime < fallingTimes.Count() && state.time > fallingTimes[currentFallingTime]) {
                fallingsToDo = fallingTimesCount[currentFallingTime];
                state.time = fallingTimes[currentFallingTime];
                currentFallingTime++;
            }
            anim.Sample();
            currentPosition = state.normalizedTime;
            bool firstFalling = true;
            while (fallingsToDo-- > 0) {
                // The first falling uses the down-only state and later ones at the same time use
                // crawlingUpDown; each waits its time, then waits for a completed drag.
                yield return StartCoroutine(changeState(firstFalling ? firstFallingWaitTime : nextFallingWaitTime, true, !firstFalling, true, false));
                // Cleared first, so only a new ping followed by a stop completes this falling.
                action.currentAction = false;
                action.completedAction = false;
                while (!action.completedAction) {
                    yield return StartCoroutine(waitPause());
                }
                firstFalling = false;
            }
            // After any falling, the child crawls up for restartWait and the clip timing restarts
            // from the current position.
            if (!firstFalling) {
                yield return StartCoroutine(changeState(restartWait, true, true, false));
                startTime = Time.time;
                normalizedTimeDone = state.normalizedTime;
            }
            if (canGoBack) {

                if (state.normalizedTime >= gamePartLength && !success) {
                    success = true;
                    if (objective != null) {
                        // Checked before tryDone, so completedObjective marks only a run made
                        // while timesInTheDay was still below numberOfRunsToCompleteObjective.
                        if (objective.timesInTheDay < objective.numberOfRunsToCompleteObjective) {
                            completedObjective = true;
                        }
                        objective.tryDone();
                    }
                }
                if (state.normalizedTime >= gameFinishPartLength) {
                    StartCoroutine("goBackLater");
                }
            }
        }
    }

    /// <summary>
    /// Clearing canGoBack first keeps animate and OnGUI from asking for another return during the
    /// wait.
    /// </summary>
    protected IEnumerator goBackLater() {
        canGoBack = false;
        yield return new WaitForSeconds(waitAtEnd);
        backStack.goBack(playAnimation);
    }

    /// <summary>
    /// Ends a run. The bars and game clock stop first, and the scene is restored while the fade
    /// factor is at 1. animate is halted, the crawl flags cleared and the child returned and woken
    /// with dressing off. Then the bars are expanded and normal mode set.
    /// </summary>
    protected IEnumerator stop() {
        showBars = false;
        ended = true;
        gameStarted = false;
        yield return StartCoroutine(fade(true));
        StopCoroutine("animate");
        changeState(false, false, false);
        child.parent = backTarget;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        if (characterBase == null) {
            characterBase = child.GetComponentInChildren<CharacterBase>();
        }
        CharacterBase.State state = characterBase.state;
        state.dressing = false;
        characterBase.goAwake(false, state);
        characterBase.setupAnimationNow(false);
        foreach (BarDragInfo bar in bars) {
            bar.instantExpansion(true);
        }
        setup(false);
        yield return StartCoroutine(fade(false));
    }

    /// <summary>
    /// The baby indicator follows currentPosition over gameBarLength and the time indicator follows
    /// game time over gameLength; Mathf.Lerp clamps both to the bar. Example: gameLength 120 and 60
    /// s of unpaused play put the time indicator halfway.
    /// </summary>
    protected void OnGUI() {
        if (showBars) {
            Rect i = indicatorRect;
            Rect t = indicatorRect;
            Vector2 position = indicatorRect.position;
            position.x = Mathf.Lerp(indicatorMinX, indicatorMaxX, currentPosition / gameBarLength);
            i.position = position;
            float p = 0;
            if (gameStarted) {
                p = (Time.time - startTimeOfGame) / gameLength;
            }
            position.x = Mathf.Lerp(indicatorMinX, indicatorMaxX, p);
            t.position = position;
            GUI.DrawTexture(barRect, bar);
            GUI.DrawTexture(i, babyIndicator);
            GUI.DrawTexture(t, timeIndicator);
            // Passing gameLength ends the run at once and cancels a pending goBackLater; canGoBack
            // stops repeats across OnGUI calls.
            if (canGoBack && ((Time.time - startTimeOfGame) > gameLength) && gameStarted) {
                canGoBack = false;
                StopCoroutine("goBackLater");
                backStack.goBack(this.playAnimation);
            }
        }
    }
}
