/*
 * Turns a single-finger press into a drag stream for the IDragGesture targets collected in Awake.
 * On touch start it declines if area is set and the start position drops into nothing; otherwise
 * it marks the press started and forwards a DragInfo flagged as start. Touch down and touch up
 * forward further DragInfo, with the up flagged as stop. The stack's onReset closes a drag that
 * never reached its touch up.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class LongPressGesture : InputSpecialization
{
    public override float basePriority
    {
        get
        {
            return 0.5f;
        }
    }

    public DropArea area;

    protected Gesture oldGesture;
    protected DragGesture.IDragGesture[] gestures;
    protected bool started;
    protected bool ended;

    protected virtual bool skip(Gesture gesture)
    {
        return false;
    }

    protected virtual bool test(Gesture gesture)
    {
        return true;
    }

    protected override void OnInitialize()
    {
        inputStack.onReset += OnReset;
    }

    protected override void OnDeinitialize()
    {
        inputStack.onReset -= OnReset;
    }

    protected virtual void OnReset()
    {
        // ended is set by OnTouchUp, so a drag that was already closed there is not closed again.
        if (started && !ended)
            OnSwipeEnd(oldGesture);
        started = false;
        ended = false;
    }
    
    /// <summary>
    /// An unstarted gesture that passes test resumes only if OnSwipeStart returns Capture. A
    /// skipped gesture counts as resumed without any check.
    /// </summary>
    protected bool resume(Gesture gesture)
    {
        if (skip(gesture))
            return true;

        if (!started && !test(gesture))
            return false;

        return started || OnSwipeStart(gesture) == State.Capture;
    }

    /// <summary>
    /// Returns false only for an unstarted gesture that fails test. Otherwise it records
    /// oldGesture, but forwards the DragInfo only when started, and returns true.
    /// </summary>
    protected bool send(Gesture gesture, bool start = false, bool stop = false)
    {
        if (skip(gesture))
            return true;

        if (!started && !test(gesture))
            return false;

        oldGesture = gesture;
        DragGesture.DragInfo info = new DragGesture.DragInfo(gesture, start, stop, area);

        if (started)
            foreach (var g in getActives(gestures))
                g.drag(info);

        return true;
    }

    public override State OnTouchStart(Gesture gesture)
    {
        if (area != null && area.drop(gesture.startPosition) == null)
            return State.DontCapture;

        if (!skip(gesture))
            started = true;

        if (send(gesture, true))
            return State.Capture;

        started = false;
        return State.DontCapture;
    }

    public override State OnTouchDown(Gesture gesture)
    {
        if (!resume(gesture))
            return State.DontCapture;

        if (send(gesture))
            return State.Capture;

        return State.DontCapture;
    }

    public override State OnTouchUp(Gesture gesture)
    {
        if (!resume(gesture))
            return State.DontCapture;

        if (send(gesture, false, true) && started)
        {
            ended = true;
            return State.Capture;
        }

        return State.DontCapture;
    }

    /// <summary>
    /// Closes with the last recorded gesture rather than the cancel's own gesture; InputStack
    /// ignores the cancel result.
    /// </summary>
    public override void OnCancel(Gesture gesture)
    {
        OnSwipeEnd(oldGesture);
    }

    protected void Awake()
    {
        gestures = getTargets<DragGesture.IDragGesture>();
    }
}
