/*
 * Moves a child into and out of a wash setup behind a full-screen fade. objectExpansion starts the
 * wash when washing is set, expand is true and the game has no tutorial: it locks playAnimation,
 * marks the GUI and runs wash, which swaps object sets, reparents the child to target and sets the
 * character's washing state. A reverse startPlayAnimation after an expanded wash runs returnBack
 * to undo those steps at backTarget. endPlayAnimation re-enables the LavatoioAnimation after a
 * forward play.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LavatoioAnimation))]
public class WashBaby : MonoBehaviour {
    public bool washing;
    public Transform child;
    public Transform target;
    public FullscreenFade fadeCamera;
    public float fadeTime = 1f;
    public GameObject[] objectsToEnable;
    public GameObject[] objectsToDisable;
    public MonoBehaviour[] enable;
    public Transform backTarget;
    public string baseAnimation = "WashBaby";
    public MonoBehaviour[] enableAtStart;
    public InputObject sponge;
    public AudioSource sound;
    public SlotPositioning[] paperelle;
    public string gameDataString = "game";
    public Objective[] objectives;
    public Ciuccio[] ciucci;
    public Objective washObjective;
    /// <summary>
    /// When set, washing is copied from washObjective.current before each expansion and after each
    /// animation end.
    /// </summary>
    public bool followObjective = false;
    public IllnessObjective illnessObjective;

    /// <summary>
    /// Set once a wash starts; startPlayAnimation requires it before returning the child.
    /// </summary>
    protected bool expanded = false;

    protected LavatoioAnimation lavatoio;
    protected GameData game;
    public GUIInfo guiInfo;
    public PlayAnimation playAnimation;
    public PlayAnimation playAnimationDress;
    protected DressBaby dressBaby;
    /// <summary>
    /// Decided at each animation start from washing and whether illnessObjective is current; it
    /// tells the end and reverse handlers that this play is a wash.
    /// </summary>
    protected bool inWash = false;

    /// <summary>
    /// Cleared when a wash begins; returnBack reads it to chain the dress animation instead of
    /// fading back in.
    /// </summary>
    [HideInInspector]
    public bool completed = false;

    /// <summary>
    /// Mirrors wash: after fading out the scene it shows dresses again, deletes each Ciuccio,
    /// removes each paperella's object, flips both object sets and the enable scripts back, and
    /// seats the child at backTarget with shadows and diaper restored.
    /// </summary>
    protected IEnumerator returnBack() {
        if(sound != null)
            sound.Stop();

        yield return StartCoroutine(fade());

        child.GetComponentInChildren<CharacterManageDresses>().hide = false;

        foreach(Ciuccio ciuccio in ciucci){
            ciuccio.delete();
        }

        foreach(SlotPositioning paperella in paperelle){
            paperella.removeObject();
        }

        foreach(GameObject obj in objectsToEnable){
            obj.SetActive(false);
        }

        foreach(GameObject obj in objectsToDisable){
            obj.SetActive(true);
        }

        foreach(MonoBehaviour obj in enable){
            obj.enabled = false;
        }

        child.parent = backTarget;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;

        child.GetComponentInChildren<ChangeShadows>().castShadows(true);
        child.GetComponentInChildren<DiaperHide>().showDiaper(true);

        Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();

        // Character washing state is written only outside the tutorial sequence, matching wash.
        if(!sequence.tutorial){
            CharacterBase childCharacterBase = child.GetComponentInChildren<CharacterBase>();
            CharacterBase.State state = childCharacterBase.state;

            state.washing = false;

            childCharacterBase.state = state;

            childCharacterBase.setupAnimationNow(false);
        }

        lavatoio.setupPosition(0, 0);

        sponge.GetComponent<ChildAnimationOnDrag>().destroyDrops();

        // When completed, the screen stays covered, playAnimation is set to run playAnimationDress
        // next, and all dresses are removed; otherwise the fade is reversed before unlocking
        // playAnimation.
        if(completed){
            playAnimation.nextFast = true;
            playAnimation.skipNextStack = true;
            playAnimation.locked = false;
            playAnimationDress.nextFast = true;
            playAnimation.playNext = playAnimationDress;

            child.GetComponentInChildren<CharacterManageDresses>().deleteAllDresses();
        } else {
            yield return StartCoroutine(fade(false));

            playAnimation.locked = false;
        }
    }

    /// <summary>
    /// Refreshes the GUI, with wash shown only for a forward play while washObjective is current,
    /// records whether this play is a wash and clears washing; only a reverse play after an
    /// expanded wash returns the child.
    /// </summary>
    protected void startPlayAnimation(bool reverse){
        if(guiInfo == null){
            guiInfo = GetComponentInParent<GUIInfo>();
        }

        bool washObj = washObjective.current;

        guiInfo.wash = reverse ? false : washObj;
        guiInfo.washActived = false;

        guiInfo.change();

        inWash = washing && !illnessObjective.current;
        washing = false;

        if(!inWash || !reverse || !expanded) return;

        StopAllCoroutines();
        StartCoroutine(returnBack());
    }

    /// <summary>
    /// After a forward wash play ends, control goes back to the LavatoioAnimation by enabling it
    /// again.
    /// </summary>
    protected void endPlayAnimation(bool reverse){
        if(followObjective){
            washing = washObjective.current;
        }

        if(!inWash || reverse) return;

        inWash = false;
        lavatoio.enabled = true;
    }

    protected void Start(){
        lavatoio = GetComponent<LavatoioAnimation>();
        dressBaby = GetComponent<DressBaby>();
    }

    protected void objectExpansion(bool expand){
        if(game == null){
            // GameData is fetched once from the scene data stored under gameDataString.
            game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
        }

        if(followObjective){
            washing = washObjective.current;
        }

        // Anything already running is stopped before wash starts, so an earlier wash or return
        // cannot keep changing the fade or the child.
        if(!washing || !expand || game.withTutorial) return;
          
        playAnimation.locked = true;

        expanded = true;

        if(guiInfo == null){
            guiInfo = GetComponentInParent<GUIInfo>();
        }

        guiInfo.wash = true;
        guiInfo.washActived = true;

        guiInfo.change();

        StopAllCoroutines();
        StartCoroutine(wash());
    }

    /// <summary>
    /// Waits a frame, then sets factor to elapsed/fadeTime clamped to 0..1, or 1 minus that when
    /// fading out, and stops at the bound; with fadeTime 1, half a second gives 0.5 either way.
    /// </summary>
    protected IEnumerator fade(bool fadeIn = true){
        float time = Time.time;

        do {
            yield return null;
            float t = Mathf.Clamp((Time.time - time) / fadeTime, 0f, 1f);
            if(!fadeIn){
                t = Mathf.Clamp(1f - t, 0f, 1f);
            }
            fadeCamera.factor = t;

            if(t >= 1f && fadeIn || t <= 0f && !fadeIn) yield break;
        } while(true);
    }

    /// <summary>
    /// Performs the swap while the screen is fully covered: disables the LavatoioAnimation, fades,
    /// deletes each Ciuccio, enables objectsToEnable and the enable scripts, disables
    /// objectsToDisable, seats the child at target without shadows or diaper, hides dresses and
    /// enables enableAtStart, then fades back and starts the sound.
    /// </summary>
    protected IEnumerator wash(){
    	BroadcastMessage("startWash");;
        lavatoio.enabled = false;

        completed = false;

        yield return StartCoroutine(fade());

        foreach(Ciuccio ciuccio in ciucci){
            ciuccio.delete();
        }

        foreach(GameObject obj in objectsToEnable){
            obj.SetActive(true);
        }

        foreach(GameObject obj in objectsToDisable){
            obj.SetActive(false);
        }

        foreach(MonoBehaviour obj in enable){
            obj.enabled = true;
        }

        child.parent = target;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;

        child.GetComponentInChildren<ChangeShadows>().castShadows(false);
        child.GetComponentInChildren<DiaperHide>().showDiaper(false);

        Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();

        if(!sequence.tutorial){
            CharacterBase childCharacterBase = child.GetComponentInChildren<CharacterBase>();
            CharacterBase.State state = childCharacterBase.state;

            state.washing = true;
            state.washingFace = false;

            childCharacterBase.state = state;
            childCharacterBase.setupAnimationNow(false);
        }

        child.GetComponentInChildren<CharacterManageDresses>().hide = true;

        foreach(MonoBehaviour obj in enableAtStart){
            obj.enabled = true;
        }

        yield return StartCoroutine(fade(false));

        if(sound != null)
            sound.Play();
    }

    protected void completedAnimationNTimes() {
        sponge.enabled = true;
    }
}
