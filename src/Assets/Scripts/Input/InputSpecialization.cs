/*
 * Abstract base for gesture handlers that sit beside an InputObject. initialize runs once until
 * deinitialize: it stores the stack and InputOptions.current, then calls OnInitialize.
 * deinitialize swaps in the given stack only while OnDeinitialize runs, then restores the previous
 * one and allows initialization again. Gesture callbacks take EasyTouch Gesture objects and return
 * a State; unless overridden they return defaultReturn, which is Ignore.
 */
using HedgehogTeam.EasyTouch;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(InputObject))]
public abstract class InputSpecialization : MonoBehaviour
{
    public float correctionPriority;

    [HideInInspector]
    public bool locked;

    protected InputStack inputStack;
    protected InputOptions inputOptions;
    protected bool initialized;

    /// <summary>
    /// Collects every MonoBehaviour on this GameObject that can be cast to T, such as an interface.
    /// </summary>
    protected T[] getTargets<T>() where T: class
    {
        return (from m in GetComponents<MonoBehaviour>()
                let target = m as T
                where target != null
                select target).ToArray();
    }

    /// <summary>
    /// Keeps only targets whose component is enabled and whose GameObject is active in the
    /// hierarchy.
    /// </summary>
    protected T[] getActives<T>(T[] targets) where T: class
    {
        return (from m in targets
                let mb = m as MonoBehaviour
                where mb.enabled && mb.gameObject.activeInHierarchy
                select m).ToArray();
    }

    public virtual float basePriority
    {
        get { return 0; }
    }

    /// <summary>
    /// Priority is the base value plus the inspector correction, e.g. 0 + 2 = 2; InputObject sorts
    /// on it.
    /// </summary>
    public float priority
    {
        get { return basePriority + correctionPriority; }
    }

    protected void Start()
    {
    }

    public void initialize(InputStack stack)
    {
        if (initialized)
            return;
        initialized = true;
		
        inputStack = stack;
        inputOptions = InputOptions.current;
        OnInitialize();
    }

    public void deinitialize (InputStack stack)
    {
        // The previous stack is put back after the callback, while initialized is cleared so
        // initialize can run again.
        InputStack old = this.inputStack;
        this.inputStack = stack;
        this.OnDeinitialize ();
        this.inputStack = old;
        this.initialized = false;
    }

    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnDeinitialize()
    {
    }

    public enum State { Capture, DontCapture, Skip, Ignore }

    protected virtual State defaultReturn
    {
        get { return State.Ignore; }
    }

    public virtual void OnCancel(Gesture gesture) {}
    public virtual State OnTouchStart(Gesture gesture) { return defaultReturn; }
    public virtual State OnTouchDown(Gesture gesture) { return defaultReturn; }
    public virtual State OnTouchUp(Gesture gesture) { return defaultReturn; }
    public virtual State OnSimpleTap(Gesture gesture) { return defaultReturn; }
    public virtual State OnSwipeStart(Gesture gesture) { return defaultReturn; }
    public virtual State OnSwipe(Gesture gesture) { return defaultReturn; }
    public virtual State OnSwipeEnd(Gesture gesture) { return defaultReturn; }
    public virtual State OnTouchStart2Fingers(Gesture gesture) { return defaultReturn; }
    public virtual State OnPinch(Gesture gesture) { return defaultReturn; }
    public virtual State OnPinchEnd(Gesture gesture) { return defaultReturn; }



}
