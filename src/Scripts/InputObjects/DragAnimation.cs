/*
 * Maps a drag gesture onto an animation. The dragged joint's screen point is projected onto a
 * chain of points from positions, and the segment index and fraction become a normalized time at
 * which the clip is sampled, with extra animations following. On release, doAnimation moves the
 * pose to fully open or closed, and expandFast applies the end state: toggling component lists,
 * waiters and sequence waits, and telling receiver through changeExpansion. expand and retract
 * drive the same path from code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(DragGesture))]
public class DragAnimation : MonoBehaviour, DragGesture.IDragGesture
{
    public BonePositionInformations positions;

    public AnimationClip animationClip;
    public Animation defaultAnimation;
    public Animation[] extraAnimations;
    public AnimationClip[] extraAnimationClips;
    public Transform joint;
    public float tolleranceOpen = 0.3f;
    public float tolleranceClose = 0.3f;
    public float minimumOpen = 0.0f;
    public float maximumOpen = 1.0f;
    public float speed = 1.0f;
    public float expansionCorrection = 1.0f;
    public bool autoComplete = true;
    public bool updateStartingPosition = true;

    public Camera inputCamera;
    public MonoBehaviour[] enableInOpening;
    public MonoBehaviour[] enableInClosing;
    public MonoBehaviour[] disableInOpening;
    public MonoBehaviour[] disableInClosing;

    public Updater updaterAtOpening;

    public Updater updaterAtClosing;

    public MonoBehaviour[] enableAtStart;
    public MonoBehaviour[] disableAtStart;

    public InputObject inputObject;
    public SequenceWait waitOpen;
    public SequenceWait waitClose;

    public GameObject receiver;
    public bool expanded = false;
    public BookWaiter[] waiters;
    public BookWaiter openWaiter;
    public BookWaiter closeWaiter;
    public bool nextDisable;

    public Transform baseObject;

    public bool retractOnStart = false;
    public bool expandOnStart = false;

    /// <summary>
    /// World position of the joint when the drag began; each drag delta is added to its screen
    /// projection.
    /// </summary>
    protected Vector3 startingPosition;

    /// <summary>
    /// Normalized position at drag start; on release it picks the direction when neither tolerance
    /// applies.
    /// </summary>
    protected float startingT;

    /// <summary>
    /// Set while sending changeExpansion or draggedExpansion, so a handler that calls back here
    /// sends nothing again.
    /// </summary>
    protected bool messaging = false;

    public float realPosition;

    #region DOIT

    public void OnEnable()
    {
        // nextDisable keeps the input object off until Start clears the flag and disables this
        // component once.
        if (inputObject && !nextDisable)
            inputObject.enabled = true;
        if (inputCamera == null)
            inputCamera = Camera.main;
    }

    public void OnDisable()
    {
        if (inputObject)
            inputObject.enabled = false;
    }

    #endregion

    /// <summary>
    /// setupPositions is false when doAnimation has already placed the end pose.
    /// </summary>
    public void expandFast(bool expand, bool setupPositions = true)
    {
        if (expand)
        {
            if (setupPositions)
                setupPosition(positions.positions.Length - 1, 1, null, null);
            if (updaterAtOpening != null)
                updaterAtOpening.tryFastUpdate();
            foreach (MonoBehaviour m in enableInOpening)
                m.enabled = true;
            foreach (MonoBehaviour m in disableInOpening)
                m.enabled = false;
            expanded = true;

            if (waitOpen != null)
                waitOpen.terminated = true;

            if (openWaiter != null)
                openWaiter.startWait();
            if (receiver != null)
            {
                if (!messaging)
                {
                    messaging = true;
                    receiver.SendMessage("changeExpansion", true, SendMessageOptions.DontRequireReceiver);
                    messaging = false;
                }
            }
        }
        else
        {
            if (setupPositions)
                setupPosition(0, 0, null, null);
            if (updaterAtClosing != null)
                updaterAtClosing.tryFastUpdate();
            foreach (MonoBehaviour m in enableInClosing)
                m.enabled = true;
            foreach (MonoBehaviour m in disableInClosing)
                m.enabled = false;
            expanded = false;

            if (waitClose != null)
                waitClose.terminated = true;

            if (closeWaiter != null)
                closeWaiter.startWait();
            if (receiver != null)
            {
                if (!messaging)
                {
                    messaging = true;
                    receiver.SendMessage("changeExpansion", false, SendMessageOptions.DontRequireReceiver);
                    messaging = false;
                }
            }
        }
    }

    public void Start()
    {
        // If both flags are set the expanded pose wins, since it is applied second;
        // startingPosition is read after either pose.
        if (retractOnStart)
            setupPosition(0, 0, null, null);
        if (expandOnStart)
            setupPosition(positions.positions.Length - 1, 1, null, null);
        startingPosition = joint.position;

        // Registers this component as trapunta on the receiver's CharacterBase, if it has one.
        if (receiver != null)
        {
            CharacterBase component = receiver.GetComponentInChildren<CharacterBase>();
            if (component != null)
                component.trapunta = this;
        }

        if (nextDisable)
        {
            nextDisable = false;
            enabled = false;
        }
    }

    public void expansionObject(bool expand)
    {
        if (!this.enabled)
            return;
        foreach (MonoBehaviour m in enableAtStart)
            m.enabled = expand;
        foreach (MonoBehaviour m in disableAtStart)
            m.enabled = !expand;
        if (inputObject)
            inputObject.enabled = expand;
    }

    protected Vector2 getPoint(Vector3 point)
    {
        return inputCamera.WorldToScreenPoint(point);
    }

    /// <summary>
    /// Poses the animation at segment plus fraction t along positions. The main call also poses
    /// each extra animation with the same values, pairing extraAnimations[i] with
    /// extraAnimationClips[i], so the clip array needs at least as many entries.
    /// </summary>
    protected void setupPosition(int segment, float t, Animation a = null, string animationClipName = null)
    {
        if (animationClipName == null)
            animationClipName = animationClip.name;

        bool main = (a == null);
        Animation m = (defaultAnimation != null) ? defaultAnimation : GetComponent<Animation>();
        if (a == null)
            a = m;
        AnimationState samples = a[animationClipName];
        samples.enabled = false;

        int length = positions.positions.Length;

        // Example with 5 points and maximumOpen 0.5: segment 3 and t 0.5 give nt 0.875, which is
        // clamped to 0.5 and scaled back to 2. clampedSegment is then 2 and t becomes 0, and
        // reallyNewT is (0 + 3) / 4 = 0.75, clamped again to 0.5.
        float nt = (segment + t) / (length - 1);
        nt = Mathf.Clamp(nt, minimumOpen, maximumOpen) * (length - 1);
        int clampedSegment = (int)Mathf.Clamp(Mathf.Floor(nt), 0, length - 1);
        t = Mathf.Clamp(nt - clampedSegment, 0, 1);

        float reallyNewT = Mathf.Clamp((t + segment) / (positions.positions.Length - 1), minimumOpen, maximumOpen);

        // Speed 0 with ClampForever freezes the state, so the sample below holds the chosen frame
        // instead of playing on.
        samples.speed = 0;
        samples.wrapMode = WrapMode.ClampForever;
        samples.weight = 1.0f;
        samples.enabled = true;
        position = reallyNewT;
        samples.normalizedTime = reallyNewT * expansionCorrection;
        m.Sample();
        if (main)
        {
            for (int i = 0; i < extraAnimations.Length; i++)
                setupPosition(segment, t, extraAnimations[i], extraAnimationClips[i].name);
        }
    }

    public float position
    {
        get { return realPosition; }
        protected set { realPosition = value; }
    }

    /// <summary>
    /// Returns the first segment whose screen projection puts the point short of its end, with t as
    /// the fraction along it, never below 0. A point past every segment gives the last index and t
    /// 1.
    /// </summary>
    protected int getPosition(Vector2 newPosition, out float t)
    {
        Transform inBase = (baseObject != null) ? baseObject : transform;

        for (int i = 0; i < positions.positions.Length - 1; i++)
        {

            Vector2 position1 = inBase.TransformPoint(positions.positions[i]);
            Vector2 position2 = inBase.TransformPoint(positions.positions[i + 1]);
            position1 = getPoint(position1);
            position2 = getPoint(position2);



            // Example: a segment from (0,0) to (100,0) on screen and the point (30,40) give a dot
            // product of 30 and t 0.3.
            t = Vector2.Dot((position2 - position1).normalized, newPosition - position1);
            t = t / (position2 - position1).magnitude;
            t = Mathf.Max(0, t);

            if (t < 1)
                return i;
        }
        // Callers divide section plus t by the segment count, so this case gives more than 1, such
        // as 5/4 with five points; setupPosition clamps it.
        t = 1;
        return positions.positions.Length - 1;
    }

    protected IEnumerator doAnimation(bool expand, float normalT, bool changeExpansion, bool executeExtraTasks = false, float time = -1)
    {
        // Speed is in normalized units per second; time 2 gives 0.5, so a full sweep takes about 2
        // seconds.
        float newSpeed;
        if (time <= 0)
        {
            newSpeed = speed;
        }
        else
            newSpeed = 1 / time;

        // With executeExtraTasks the pose stays where it is, and only the end state may be
        // applied.
        if (!executeExtraTasks)
        {
            bool keepGoing;
            do
            {
                float delta = newSpeed * Time.deltaTime;
                int section = (int)Mathf.Floor(normalT * (positions.positions.Length - 1));
                float t = normalT * (positions.positions.Length - 1) - section;
                if (!expand)
                    delta = -delta;

                setupPosition(section, t, null, null);
                yield return null;

                normalT = normalT + delta;
                // The loop ends once the section index leaves the point range past the target end;
                // the exact end pose is then set below.
                keepGoing = expand ? (((section < positions.positions.Length - 1) || (t < 1)) && !(section > (positions.positions.Length - 1))) : (((section > 0) || (t > 0)) && !(section < 0));
            } while (keepGoing);

            if (expand)
                setupPosition(positions.positions.Length - 1, 1, null, null);
            else
                setupPosition(0, 0, null, null);
        }
        // From drag, executeExtraTasks is !autoComplete, so without autoComplete the end state is
        // applied at once. With autoComplete it is applied only when changeExpansion is true.
        if (changeExpansion || (executeExtraTasks && !autoComplete))
            expandFast(expand, false);

        yield return null;
    }

    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
    {
        if (inputObject && !inputObject.enabled)
            return;
        StopAllCoroutines();
        float t;

        if (info.start)
        {
            if (updateStartingPosition)
                startingPosition = joint.position;
            foreach (BookWaiter w in waiters)
                w.stopWait();
        }

        int section = getPosition(getPoint(startingPosition) + info.delta, out t);

        if (info.start)
        {
            startingT = (section + t) / (positions.positions.Length - 1);
            setupPosition(section, t, null, null);
        }

        setupPosition(section, t, null, null);

        if (info.stop)
        {
            float reallyNewT = (section + t) / (positions.positions.Length - 1);
            // The later tolerance check wins. With both tolerances at 0.3, a release at 0.5 meets
            // both and retracts, 0.8 expands and 0.2 retracts. With both at 0.6, 0.5 meets
            // neither, so startingT picks the direction and changeEx stays false.
            bool expand = startingT > 0.5f;
            bool changeEx = false;

            if (reallyNewT >= tolleranceOpen)
            {
                expand = true;
                changeEx = true;
            }

            if (reallyNewT <= (1 - tolleranceClose))
            {
                expand = false;
                changeEx = true;
            }

            if (!messaging)
            {
                messaging = true;
                // This also reaches a DragAnimatonSong on the same object, which starts its song
                // on an opening drag.
                BroadcastMessage("draggedExpansion", expand, SendMessageOptions.DontRequireReceiver);
                messaging = false;
            }

            StartCoroutine(doAnimation(expand, reallyNewT, changeEx, !autoComplete));
        }
    }

    public void expand(bool expansion = true, bool fast = false, float time = -1.0f)
    {
        StopAllCoroutines();
        if (fast)
        {
            expandFast(expansion, true);
            return;
        }
        float t;
        // Starts from the joint's current screen point, so a partly open pose animates from where
        // it is.
        int section = getPosition(getPoint(joint.position), out t);
        float newT = (section + t) / (positions.positions.Length - 1);
        StartCoroutine(doAnimation(expansion, newT, true, false, time));
    }

    public void retract(bool fast = false, float time = -1.0f)
    {
        expand(false, fast, time);
    }

}
