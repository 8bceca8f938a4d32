/*
 * Moves a character by letting its clips move mainJoint and shifting baseJoint so that each clip
 * continues from where the last one ended. It listens to the Character's animationStarted and
 * animationEnded events. ended records mainJoint's pose and sets blend time to zero while a walk
 * is active; started shifts baseJoint by the previous clip's displacement. goTo marks the
 * character as walking and waits in movement until mainJoint reaches a target. stop and stopGoTo
 * cancel the coroutines, report reachedPosition(false) if still moving and clear moveJoint.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SimpleWalkCycle : MonoBehaviour
{
    public GameObject child;
    public Animation animation;
    public Transform mainJoint;
    public Transform baseJoint;
    public Action<bool> reachedPosition;
    public bool rotateFast = false;
    public GameObject dynamicCollider;

    protected Character character;
    protected CharacterBase characterBase;

    protected bool animationEnded;
    protected bool newAnimation;

    protected Vector3 lastPosition;
    protected Quaternion lastRotation;

    protected Vector3 previousPosition;
    protected Quaternion previousRotation;

    public Vector3 forwardVector = Vector3.forward;

    protected bool inMovement;
    protected bool moveJoint;

    protected Vector3 babyPosition;
    protected Quaternion babyRotation;
    protected Vector3 mainBabyPosition;
    protected Quaternion mainBabyRotation;

    public float tollerance = 0.0001f;

    protected bool triggerStarted;

    protected string currentAnim;

    public Vector3 endingGoToPosition;

    public Vector3 rotationCorrection = Vector3.zero;

    protected Vector3 lastInstantRotation;

    protected float baseBlendTime = -1;

    public bool setupBlendTime = true;

    protected Vector3 previousCorrection = Vector3.zero;

    /// <summary>
    /// Saves both joints' local poses for resetBabyPosition, then zeroes mainJoint's local pose.
    /// </summary>
    public void initializePosition()
    {
        babyPosition = baseJoint.localPosition;
        babyRotation = baseJoint.localRotation;
        mainBabyPosition = mainJoint.localPosition;
        mainBabyRotation = mainJoint.localRotation;
        mainJoint.localPosition = Vector3.zero;
        mainJoint.localRotation = Quaternion.identity;
    }
    public void resetBabyPosition()
    {
        baseJoint.localPosition = babyPosition;
        baseJoint.localRotation = babyRotation;
        mainJoint.localPosition = mainBabyPosition;
        mainJoint.localRotation = mainBabyRotation;
        moveJoint = false;
        character.defaultBlendTime = baseBlendTime;
    }
    public Transform currentBabyPosition
    {
        // Copies the given transform's world position and rotation into baseJoint's local values;
        // the getter returns baseJoint itself.
        set
        {
            baseJoint.localPosition = value.position;
            baseJoint.localRotation = value.rotation;
        }

        get
        {
            return baseJoint;
        }
    }

    public void setupPositions()
    {
        previousPosition = lastPosition = mainJoint.position;
        previousRotation = lastRotation = mainJoint.rotation;
    }

    protected void Start ()
    {
        character = child.GetComponentInChildren<Character>(true);
        characterBase = child.GetComponentInChildren<CharacterBase>(true);
        character.animationEnded += ended;
        character.animationStarted += started;
        baseBlendTime = character.defaultBlendTime;
        // Cleared after the first read so ended does not capture the blend time again unless
        // setupBlendTime is set later.
        setupBlendTime = false;
        setupPositions();
    }

    protected void ended()
    {
        lastPosition = mainJoint.position;
        lastRotation = mainJoint.rotation;
        if (setupBlendTime)
        {
            baseBlendTime = character.defaultBlendTime;
            setupBlendTime = false;
        }
        if (moveJoint)
        {
            // While walking the next clip starts with no blend; otherwise the captured base blend
            // time is restored.
            character.defaultBlendTime = 0;
        }
        else
        {
            character.defaultBlendTime = baseBlendTime;
        }
    }

    protected void started(string anim)
    {
        triggerStarted = true;
        currentAnim = anim;

        if(moveJoint)
        {
            interpolatePosition();
        }
        else
        {
            previousCorrection = Vector3.zero;
        }
        previousPosition = mainJoint.position;
        previousRotation = mainJoint.rotation;
    }

    protected void interpolatePosition()
    {
        // Correction is the displacement the last clip produced (its end pose minus its start
        // pose): a clip that carried mainJoint from z 0 to z 0.8 advances baseJoint by 0.8.
        previousCorrection = lastPosition - previousPosition;
        baseJoint.position += previousCorrection;
    }

    public IEnumerator goTo(Transform t, Transform d = null, float r = -1, bool changeInitialState = true, bool changeFinalState = true)
    {
        stop();
        dynamicCollider.SetActive(true);
        // changeInitialState and changeFinalState decide whether the walking flag is written back
        // to characterBase before and after the move.
        CharacterBase.State s = characterBase.state;
        s.walking = true;
        if (changeInitialState)
        {
            characterBase.state = s;
        }
        yield return StartCoroutine(goToCoroutine(t, d, r));
        s = characterBase.state;
        s.walking = false;
        // Kept so stopGoTo can snap mainJoint to the last target.
        endingGoToPosition = t.position;
        if (changeFinalState)
        {
            characterBase.state = s;
            mainJoint.position = t.position;
            moveJoint = false;
        }
    }

    public void stopGoTo()
    {
        stop();
        CharacterBase.State s = characterBase.state;
        s.walking = false;
        characterBase.state = s;
        mainJoint.position = endingGoToPosition;
        moveJoint = false;
    }

    public void instantRotation(Transform t)
    {
        stop();
        // Turns baseJoint to face t, applies rotationCorrection as local Euler angles, and stores
        // t's position for the parameterless overload.
        baseJoint.rotation = Quaternion.LookRotation(t.position - baseJoint.position);
        baseJoint.Rotate(rotationCorrection);
        lastInstantRotation = t.position;
    }

    protected void instantRotation()
    {
        baseJoint.rotation = Quaternion.LookRotation(lastInstantRotation - baseJoint.position);
        baseJoint.Rotate(rotationCorrection);
    }

    public void stop()
    {
        // Reports false only when a move is interrupted while still in progress.
        if(reachedPosition != null && inMovement)
        {
            reachedPosition(false);
        }
        dynamicCollider.SetActive(false);
        StopAllCoroutines();
        moveJoint = false;
        inMovement = false;
    }

    protected IEnumerator goToCoroutine(Transform t, Transform d = null, float r = -1)
    {
        inMovement = true;
        yield return StartCoroutine(movement(t, d, r));
        inMovement = false;
    }

    protected IEnumerator rotation(Transform t, bool second)

    {
        Quaternion source = mainJoint.rotation;
        Quaternion target = t.rotation;
        if(!second)
        {
            target = Quaternion.FromToRotation(forwardVector, t.position - mainJoint.position);
        }
        // The turn lasts as long as the current clip: the first pass points forwardVector toward
        // t, the second pass adopts t's rotation, and rotateFast snaps straight to the target.
        float length = animation[currentAnim].clip.length;
        float s = Time.time;
        if(!rotateFast)
        {
            while (Time.time - s <= length)
            {
                mainJoint.rotation = Quaternion.Slerp(source, target, (Time.time - s) / length);
                yield return null;
            }
        }
        mainJoint.rotation = target;
    }

    protected IEnumerator movement(Transform t, Transform d = null, float r = -1)
    {
        // movement only waits; it sets moveJoint so started and ended apply their corrections, and
        // nothing here moves mainJoint.
        moveJoint = true;
        if (d == null)
        {
            // Squared distances avoid a square root: tolerance 0.0001 compares against 1e-8. With
            // d given, the default r of -1 squares to 1, so the wait ends within one unit of d.
            while (Vector3.SqrMagnitude(mainJoint.position - t.position) >= tollerance * tollerance)
            {
                yield return null;
            }
        }
        else
        {
            while (Vector3.SqrMagnitude(mainJoint.position - d.position) >= r * r)
            {
                yield return null;
            }
        }
    }
}
