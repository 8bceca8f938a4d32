/*
 * Marks input as received on the dialogue sequence when the wait's action fires.
 */
using UnityEngine;

public class WaitForNextMessage: WaitForInput {
    public SequenceDialogue sequence;

    protected override void action() {
        sequence.receivedInput=true;
    }
}
