/*
 * Lets input skip a font reveal: action shows all the text and flags the dialogue sequence, and
 * changeWait runs the same action once the reveal finishes on its own.
 */
using UnityEngine;

[RequireComponent(typeof(FontFormatterBase))]
public class SkipFontAnimation : WaitForInput {
    /// <summary>
    /// If the font animation was completed without skipping it.
    /// </summary>
    [HideInInspector]
    public bool finished;
    public SequenceDialogue sequence;
    protected FontFormatterBase formatter;
    protected void Start() {
        formatter=GetComponent<FontFormatterBase>();
    }
    protected void OnEnable() {
        base.OnEnable();
        // Cleared on every enable, so each enable starts a new wait.
        finished = false;
    }
    protected override bool changeWait() {
        if(finished)
            action();
        return finished;
    }
    protected override void action() {
        formatter.showAll();
        swapWait();
        if(sequence)
            sequence.receivedInput=true;
    }
}
