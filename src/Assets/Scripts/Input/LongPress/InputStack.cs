/*
 * Collects EasyTouch callbacks into a queue and hands each touch sequence to registered input
 * elements, highest priority first. Each handler enqueues an Event that carries the gesture,
 * start/stop/ignored flags and a generator that picks the matching handler on an element. The main
 * coroutine waits for a starting event after the previous sequence has ended, then step offers
 * queued events to each element in turn; an element that returns Capture keeps consuming events.
 * disableInputs and enableInputs switch delivery to an exclusive list and toggle the back stack's
 * backWithBack flag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class InputStack : MonoBehaviour
{
    /// <summary>
    /// When true, elements() and filteredObjects read exclusiveObjects instead of the sorted
    /// objects list.
    /// </summary>
    public bool exclusiveMode = false;
    public List<InputObject> exclusiveObjects;

    /// <summary>
    /// Raised by main at the start of each pass and by step after it visits every element.
    /// </summary>
    public Action onReset;

    /// <summary>
    /// Priority-sorted snapshot of unorderedObjects, rebuilt by reorderAll; Awake starts it empty
    /// so enumeration works before any add.
    /// </summary>
    protected List<InputObject> objects;
    /// <summary>
    /// Registration set, created lazily by addInput or removeInput; adding the same object twice
    /// keeps one entry.
    /// </summary>
    protected HashSet<InputObject> unorderedObjects;

    protected BackStack backStack;

    protected bool doRescan = false;
    protected bool reorder = false;

    /// <summary>
    /// In exclusive mode this returns the exclusiveObjects list itself, so changes to it reach the
    /// stack; otherwise it returns a copy of objects.
    /// </summary>
    protected List<InputObject> filteredObjects()
    {
        if (exclusiveMode)
            return exclusiveObjects;
        else
            return new List<InputObject>(objects);
    }

    /// <summary>
    /// With fast, Update runs at once and clears the flag, and the flag is then set again, so a
    /// rescan is still pending afterwards.
    /// </summary>
    public void rescan(bool fast = false)
    {
        doRescan = true;
        if (fast)
        {
            Update();
            doRescan = true;
        }
    }

    /// <summary>
    /// Initializes every element of io against this stack before adding it; sorting waits for the
    /// next elements() call. Adding an object that is already present initializes its elements
    /// again.
    /// </summary>
    public void addInput(InputObject io)
    {
        if (unorderedObjects == null)
            unorderedObjects = new HashSet<InputObject>();

        foreach (var input in io.getAllTheElements())
            input.initialize(this);

        unorderedObjects.Add(io);

        reorder = true;
    }

    /// <summary>
    /// The object is only removed from the set; objects keeps it until elements() next rebuilds the
    /// sorted list.
    /// </summary>
    public void removeInput(InputObject io)
    {
        if (unorderedObjects == null)
            unorderedObjects = new HashSet<InputObject>();

        unorderedObjects.Remove(io);

        reorder = true;
    }

    protected void rescanInputStack()
    {
        rescan(false);
    }

    protected void rescanInputStackFast()
    {
        rescan(true);
    }

    /// <summary>
    /// The sort key is the negated priority, so the highest priority comes first; OrderBy is
    /// stable, so equal priorities keep their order. disableInputs does not call this.
    /// </summary>
    public void orderExclusiveObjects()
    {
        exclusiveObjects = exclusiveObjects.OrderBy(o => -o.priority).ToList();
    }

    /// <summary>
    /// Example: priorities 1, 3, 2 come out as 3, 2, 1.
    /// </summary>
    public void reorderAll()
    {
        objects = unorderedObjects.OrderBy(o => -o.priority).ToList();
    }

    protected void Awake()
    {
        objects = new List<InputObject>();
    }

    /// <summary>
    /// Covers only the objects in the list built by the last reorderAll.
    /// </summary>
    protected void OnDestroy()
    {
        foreach (var io in objects)
            foreach (var input in io.getAllTheElements())
                input.deinitialize(this);
    }

    protected void Update()
    {
        if (doRescan)
        {
            doRescan = false;
        }
    }

    /// <summary>
    /// When withBackStack is true, the BackStack is fetched once, cached, and has backWithBack set
    /// to false.
    /// </summary>
    public void disableInputs(InputObject[] excluded, bool withBackStack = true)
    {
        exclusiveObjects = excluded.ToList();
        exclusiveMode = true;
        if (withBackStack)
        {
            if (backStack == null)
                backStack = BackStack.getBackStack();
            backStack.backWithBack = false;
        }
        rescan(false);
    }

    /// <summary>
    /// A null list gives exclusive mode with no objects, so no element receives events. The list is
    /// copied, so later changes to the caller's list are not seen.
    /// </summary>
    public void disableInputs(List<InputObject> excluded = null, bool withBackStack = true)
    {
        if (excluded == null)
            excluded = new List<InputObject>();

        exclusiveObjects = new List<InputObject>(excluded);
        exclusiveMode = true;
        if (withBackStack)
        {
            if (backStack == null)
                backStack = BackStack.getBackStack();
            backStack.backWithBack = false;
        }
        rescan(false);
    }

    /// <summary>
    /// Unlike disableInputs, this always sets backWithBack to true, fetching the BackStack if it
    /// was never cached.
    /// </summary>
    public void enableInputs()
    {
        exclusiveMode = false;
        if (backStack == null)
            backStack = BackStack.getBackStack();
        backStack.backWithBack = true;
        rescan(false);
    }

    /// <summary>
    /// start marks a sequence opener and stop marks an ending, which send keeps only when no finger
    /// is counted. An ignored event can open a sequence but never changes sequenceEnded.
    /// </summary>
    protected struct Event
    {
        public Gesture gesture;
        public CallbackGenerator callback;

        public bool start;
        public bool stop;
        public bool ignored;

        public Event(Gesture g, CallbackGenerator c, bool b, bool e, bool i)
        {
            gesture = g;
            callback = c;

            start = b;
            stop = e;
            ignored = i;
        }

        /// <summary>
        /// Applies the generator to the element to get its handler, then runs that handler on the
        /// gesture.
        /// </summary>
        public InputSpecialization.State calculate(InputSpecialization i)
        {
            return callback(i)(gesture);
        }

        public bool isStarting()
        {
            return start;
        }

        public bool isStartingOrIgnored()
        {
            return start || ignored;
        }

        public bool isEnding()
        {
            return stop;
        }

        /// <summary>
        /// Examples: OnSwipe, or an OnTouchUp while other fingers are still counted.
        /// </summary>
        public bool isContinuing()
        {
            return !isStartingOrIgnored() && !isEnding();
        }
    }

    public void OnEnable()
    {
        EasyTouch.On_Cancel += OnCancel;
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_TouchDown += OnTouchDown;
        EasyTouch.On_SimpleTap += OnSimpleTap;
        EasyTouch.On_SwipeStart += OnSwipeStart;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EasyTouch.On_TouchStart2Fingers += OnTouchStart2Fingers;
        EasyTouch.On_Pinch += OnPinch;
        EasyTouch.On_PinchEnd += OnPinchEnd;

        StartCoroutine(main());
    }

    /// <summary>
    /// StopAllCoroutines also ends a running step; the next OnEnable starts a fresh main.
    /// </summary>
    public void OnDisable()
    {
        EasyTouch.On_Cancel -= OnCancel;
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_TouchDown -= OnTouchDown;
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        EasyTouch.On_SwipeStart -= OnSwipeStart;
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EasyTouch.On_TouchStart2Fingers -= OnTouchStart2Fingers;
        EasyTouch.On_Pinch -= OnPinch;
        EasyTouch.On_PinchEnd -= OnPinchEnd;

        StopAllCoroutines();
    }

    /// <summary>
    /// Uses Unity's Input.touchCount, not the EasyTouch tally in touchCount.
    /// </summary>
    public bool isInBasecondition()
    {
        return !exclusiveMode && Input.touchCount == 0;
    }

    /// <summary>
    /// Applies any pending reorder first. Yields elements of objects that are active in the
    /// hierarchy and enabled, or locked whatever their state.
    /// </summary>
    protected IEnumerable<InputSpecialization> elements()
    {
        if (reorder)
        {
            reorderAll();
            reorder = false;
        }
        IEnumerable<InputObject> working = exclusiveMode ? exclusiveObjects : objects;

        foreach (InputObject io in working)
            if ((io.gameObject.activeInHierarchy && io.enabled) || io.locked)
                foreach (var input in io.elements)
                    yield return input;
    }

    protected Queue<Event> events = new Queue<Event>();
    /// <summary>
    /// getEvent sets this on an ending event and clears it on a continuing one; main opens a step
    /// only while it is true.
    /// </summary>
    protected bool sequenceEnded = true;
    /// <summary>
    /// OnTouchStart increments this and OnTouchUp decrements it, never below zero.
    /// </summary>
    protected uint totalCount = 0;
    public uint touchCount
    {
        get
        {
            return totalCount;
        }
    }

    /// <summary>
    /// Peeks without dequeuing, so step can offer the same event to several elements.
    /// </summary>
    protected Event getEvent()
    {
        Event e = events.Peek();
        if (e.isEnding())
            sequenceEnded = true;
        else if (e.isContinuing())
            sequenceEnded = false;
        return e;
    }

    /// <summary>
    /// Each pass runs onReset, drops events until a sequence can begin, then waits for step to
    /// finish.
    /// </summary>
    protected IEnumerator main()
    {
        while (Input.touchCount != 0) yield return null;

        sequenceEnded = true;
        // Events queued while waiting for all fingers to lift are discarded here.
        events = new Queue<Event>();
        totalCount = 0;
        while (true)
        {
            if (onReset != null)
                onReset();
            while (true)
            {
                while (events.Count == 0) yield return null;

                // Continuing or ending events that arrive outside a sequence are dropped, such as
                // a leftover OnSwipe.
                if (getEvent().isStartingOrIgnored() && sequenceEnded)
                    break;
                else
                    events.Dequeue();
            }

            yield return StartCoroutine(step());
        }
    }

    /// <summary>
    /// Works on a snapshot of elements in priority order. Capture consumes the event and keeps the
    /// element reading; Ignore is consumed only after that element has captured; any other state
    /// passes the event on. Trace: A captures TouchStart and TouchDown, then returns DontCapture on
    /// TouchUp, so B sees that TouchUp.
    /// </summary>
    protected IEnumerator step()
    {
        bool someCapture = false;
        bool someRelax = false;
        foreach (var input in elements().ToList())
        {
            bool captured = false;
            do
            {
                // With an empty queue the step waits, but once a capture and an ending event have
                // been seen it ends and leaves later elements unvisited.
                while (events.Count == 0)
                {
                    if (someCapture)
                    {
                        if (someRelax)
                            yield break;
                    }
                    yield return null;
                }
                Event evt = getEvent();
                var state = evt.calculate(input);

                // After a capture and an ending event, a starting event ends the step without
                // being dequeued, so main can open the next sequence with it.
                if (someCapture && evt.isEnding())
                    someRelax = true;
                if (someCapture)
                {
                    if (someRelax && evt.isStarting())
                        yield break;
                }
                if (state == InputSpecialization.State.Capture)
                {
                    someCapture = captured = true;
                    events.Dequeue();
                }
                else if (captured && state == InputSpecialization.State.Ignore)
                    events.Dequeue();

                // An Ignore from an element that has not captured leaves the event queued, and the
                // next element gets it.
                if (state != InputSpecialization.State.Capture && state != InputSpecialization.State.Ignore)
                    break;
            } while (captured);
        }

        // Reached only after every element has been visited; the front event is the one no element
        // consumed and is dropped here. The yield break paths skip this, and main then runs
        // onReset on its next pass.
        if (onReset != null)
            onReset();
        events.Dequeue();
    }

    /// <summary>
    /// With two fingers down, the first OnTouchUp (count 2 to 1) is queued as continuing; only the
    /// second (1 to 0) ends the sequence.
    /// </summary>
    protected void send(Gesture gesture, CallbackGenerator generator, bool start = false, bool stop = false, bool ignored = false)
    {
        events.Enqueue(new Event(gesture, generator, start, stop && totalCount == 0, ignored));
    }

    protected void OnCancel(Gesture gesture)
    {
        // The element's cancel result is discarded; reporting DontCapture passes the cancel to
        // each remaining element.
        send(gesture, e => (g => { e.OnCancel(g); return InputSpecialization.State.DontCapture; }), false, true);
    }

    protected void OnTouchStart(Gesture gesture)
    {
        totalCount++;
        send(gesture, e => (g => e.OnTouchStart(g)), true);
    }

    protected void OnTouchDown(Gesture gesture)
    {
        // Flagged ignored, so it can open a sequence but leaves sequenceEnded unchanged.
        send(gesture, e => (g => e.OnTouchDown(g)), false, false, true);
    }

    protected void OnTouchUp(Gesture gesture)
    {
        // Decremented before send, so lifting the last finger gives zero and a real ending.
        totalCount = totalCount != 0 ? totalCount - 1 : 0;
        send(gesture, e => (g => e.OnTouchUp(g)), false, true);
    }

    protected void OnSimpleTap(Gesture gesture)
    {
        send(gesture, e => (g => e.OnSimpleTap(g)), true, true);
    }

    protected void OnSwipeStart(Gesture gesture)
    {
        send(gesture, e => (g => e.OnSwipeStart(g)), true);
    }

    protected void OnSwipe(Gesture gesture)
    {
        send(gesture, e => (g => e.OnSwipe(g)));
    }

    protected void OnSwipeEnd(Gesture gesture)
    {
        send(gesture, e => (g => e.OnSwipeEnd(g)), false, true);
    }

    protected void OnTouchStart2Fingers(Gesture gesture)
    {
        send(gesture, e => (g => e.OnTouchStart2Fingers(g)), true);
    }

    protected void OnPinch(Gesture gesture)
    {
        send(gesture, e => (g => e.OnPinch(g)));
    }

    protected void OnPinchEnd(Gesture gesture)
    {
        send(gesture, e => (g => e.OnPinchEnd(g)), false, true);
    }


    protected delegate InputSpecialization.State Callback(Gesture gesture);
    /// <summary>
    /// Lets one queued Event be replayed against each element.
    /// </summary>
    protected delegate Callback CallbackGenerator(InputSpecialization input);
}
