/*
 * A modal text box. show registers it with the back stack and enables its texture, text, input and
 * selectable texts. Going back, by touch or through the back stack, hides them again. The static
 * inShow flag is shared by every instance and subclass, so while one box is showing the others
 * ignore show until it is hidden or resetAll runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextBoxShower : MonoBehaviour, TouchGesture.ITouchGesture, IBackStack {
	public GUITexture gui;
	public Renderer text;
	public InputObject input;
	public SelectableText[] texts;
	public BuggyMover buggyMover;
    public bool inEditorShowEnabling = false;
    public bool blockForSync = true;
    [HideInInspector]
    public InputObject[] nextInputs;

    protected InputStack inputStack;
    /// <summary>
    /// Static, so one open box blocks show on all the others, including TextBoxShowerSync
    /// instances.
    /// </summary>
    protected static bool inShow = false;
    protected BackStack backStack;

    public static void resetAll()
    {
        inShow = false;
    }

    protected virtual void setup(bool enable)
    {
        inShow = enable;
        gui.enabled = enable;
        text.enabled = enable;
        input.enabled = enable;
        if(inputStack == null)
        {
            inputStack = SwapScene.GetScene(transform).inputStack;
        }
        List<InputObject> inputs = new List<InputObject>();
        foreach(SelectableText t in texts)
        {
            InputObject io = t.GetComponent<InputObject>();
            io.enabled = enable;
            inputs.Add(io);
            t.GetComponent<Renderer>().enabled = enable;
        }
        inputs.Add(input);
        // On show, the box's own inputs go to disableInputs. On hide, the input stack gets
        // enableInputs, or nextInputs if any are queued.
        if (enable)
        {
            inputStack.disableInputs(inputs.ToArray());
        }
        else if(nextInputs.Length == 0)
        {
			inputStack.enableInputs();
		}
        else
        {
            inputStack.disableInputs(nextInputs);
            // Emptied after use, so queued inputs apply to one hide only.
            nextInputs = new InputObject[0];
        }
        if (buggyMover != null) {
            buggyMover.pause = enable;
		}
	}

    public void show()
    {
        if (inShow)
        {
            return;
        }
        if(backStack == null)
        {
            backStack = BackStack.getBackStack();
        }
        // With blockForSync the box pushes itself onto the back stack. Without it, it only sets
        // the back stack's blockForSync flag and is not pushed.
        if (blockForSync)
        {
            backStack.addToStack(this);
        }
        else
        {
            backStack.blockForSync = true;
        }
        setup(true);
    }

    /// <summary>
    /// backStack is assigned only in show, so a touch before the first show has no stack to use.
    /// </summary>
    void TouchGesture.ITouchGesture.act() {
        backStack.goBack(this);
    }

    /// <summary>
    /// Always reports the back step as handled after hiding the box.
    /// </summary>
    bool IBackStack.back()
    {
        setup(false);
        return true;
    }
}
