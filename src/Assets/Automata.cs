/*
 * Base class for a state machine whose states are the keys of a dictionary used as a set;
 * currentState receives Enter and Exit as setState moves between states. Create and Destroy run
 * OnCreate and OnDestroy once per cycle, guarded by the created flag. Adding a state acquires it
 * and removing one releases it, while Acquire, Release and Reset fan out to every registered
 * state. The finalizer releases all states and then destroys the machine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Automata
{
    public Dictionary<AutomataState, object> states;
    public AutomataState initialState;

    public AutomataState currentState;

    public ArrayList eventBanks;
    
    public abstract void OnCreate();
    
    private bool created;

    public Automata(ArrayList banks)
    {
        states = new Dictionary<AutomataState, object>();
        eventBanks = banks;
        created = false;
    }

    public void Create()
    {
        if (created)
            return;
        OnCreate();
        created = true;
    }

    public void Destroy()
    {
        if (!created)
            return;
        OnDestroy();
        created = false;
    }

    public virtual void OnDestroy()
    {
    }

    public virtual void Acquire()
    {
        foreach (KeyValuePair<AutomataState, object> kp in states)
        {
            kp.Key.Acquire();
        }
    }

    public virtual void Release()
    {
        foreach (KeyValuePair<AutomataState, object> kp in states)
        {
            kp.Key.Release();
        }
    }

    public virtual void Quit()
    {
    }

    public virtual void ExternQuit()
    {
        Quit();
    }

    /// <summary>
    /// initialState, when set, replaces currentState; with neither set Play does nothing.
    /// </summary>
    public void Play()
    {
        if (initialState != null)
        {
            currentState = initialState;
        }
        if (currentState != null)
        {
            currentState.Enter();
        }
    }

    public void setState(AutomataState state)
    {
        if (currentState == state)
        {
            return;
        }
        // Exit runs on the current state before the target is checked, so currentState must be
        // non-null; a null target runs Quit and leaves currentState on the state just exited.
        currentState.Exit();
        if (state == null)
        {
            Quit();
            return;
        }
        else
        {
            currentState = state;
            currentState.Enter();
        }
    }

    public void addState(AutomataState state)
    {
        // Dictionary.Add throws on a duplicate, so a state already present is not acquired a
        // second time.
        states.Add(state, null);
        state.Acquire();
    }

    public void removeState(AutomataState state)
    {
        state.Release();
        states.Remove(state);
    }

    public virtual void Reset()
    {
        foreach (KeyValuePair<AutomataState, object> kp in states)
        {
            kp.Key.Reset();
        }
    }

    ~Automata()
    {
        Release();
        Destroy();
    }
}
