/*
 * A text box whose setup runs as a coroutine. The background, text and main input switch at once,
 * while the selectable texts stay hidden and disabled. When showing, it waits waitTime seconds,
 * then enables the selectable texts and passes inputs to the input stack the same way as the base
 * class. Each new setup first stops a pending one, so hiding during the wait cancels the delayed
 * reveal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextBoxShowerSync : TextBoxShower {
    public float waitTime = 2f;

    protected override void setup(bool enable)
    {
        // Stopping by name works only for coroutines started by name, which is why StartCoroutine
        // also uses the string form.
        StopCoroutine("setupCoroutine");
        StartCoroutine("setupCoroutine", enable);
    }

    protected IEnumerator setupCoroutine(bool enable)
    {
        inShow = enable;
        gui.enabled = enable;
        text.enabled = enable;
        input.enabled = enable;
        if (inputStack == null)
        {
            inputStack = SwapScene.GetScene(transform).inputStack;
        }
        foreach (SelectableText t in texts)
        {
            InputObject io = t.GetComponent<InputObject>();
            // Selectable texts stay off during the wait; the loop below enables them when showing.
            io.enabled = false;
            t.GetComponent<Renderer>().enabled = false;
        }
        inputStack.disableInputs((List<InputObject>)null);
        if (enable)
        {
            // Only showing waits. Hiding finishes in the same frame.
            yield return new WaitForSeconds(waitTime);
        }
        List<InputObject> inputs = new List<InputObject>();
        foreach (SelectableText t in texts)
        {
            InputObject io = t.GetComponent<InputObject>();
            io.enabled = enable;
            inputs.Add(io);
            t.GetComponent<Renderer>().enabled = enable;
        }
        inputs.Add(input);
        if (enable)
        {
            inputStack.disableInputs(inputs.ToArray());
        }
        else if (nextInputs.Length == 0)
        {
            inputStack.enableInputs();
        }
        else
        {
            inputStack.disableInputs(nextInputs);
            nextInputs = new InputObject[0];
        }
        if (buggyMover != null)
        {
            buggyMover.pause = enable;
        }
    }
}
