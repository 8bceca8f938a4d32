/*
 * Keeps a stack of input modes. Pushing activates the new profile; popping deactivates the top one
 * and reactivates the one below with fast set, so the last pushed mode is in effect. Profiles are
 * the InputProfile components on this object, keyed by type, so Start must run before addToStack.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class InputManager : MonoBehaviour {
    public InputDispatcher dispatcher;

    protected Stack<Type> stack;
    protected Dictionary<Type, InputProfile> profiles;

    protected void Start() {
        stack = new Stack<Type>();
        profiles = new Dictionary<Type, InputProfile>();
        foreach (InputProfile p in GetComponents<InputProfile>()) {
            // If two profiles share a type, the last one found wins.
            profiles[p.profileType] = p;
        }
    }
    public bool disabled {
        get {
            return !dispatcher.enabled;
        }
        set {
            dispatcher.enabled = !value;
        }
    }

    public void addToStack(Type profile) {
        // An unregistered type throws KeyNotFoundException before anything is pushed.
        profiles[profile].activate();
        stack.Push(profile);
    }
    public void removeLast() {
        // Popping an empty stack does nothing.
        if (stack.Count == 0) {
            return;
        }
        profiles[stack.Pop()].deactivate();
        if (stack.Count != 0) {
            profiles[stack.Peek()].activate(true);
        }
    }

    public static InputManager getInput() {
        return MySceneManager.getCurrent().input;
    }
}
