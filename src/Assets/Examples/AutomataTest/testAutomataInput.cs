/*
 * Uses a touch bank found on this object to alternate between two logged states. TouchState logs
 * "not touched" and moves to its next state when a touch begins. TouchedState reuses the bank
 * lookup and handler but listens for touch end and cancel, then moves back. The two next links
 * point at each other, so the states alternate on each touch.
 */
using UnityEngine;
using System.Collections;

public class testAutomataInput : MonoBehaviour {
	
	TestAutomata automata;
	void Start () {
        AutomataBankBasicTouches inputBank=GetComponent<AutomataBankBasicTouches>();
        ArrayList banks=new ArrayList();
        banks.Add(inputBank);
        automata=new TestAutomata(banks);
        automata.Create();
        automata.Play();
	}
    private class TestAutomata : Automata
    {

        public TestAutomata(ArrayList banks) : base(banks) { }
        public override void OnCreate()
        {
            TouchState touchState=new TouchState(this);
            TouchedState touchedState=new TouchedState(this);
            touchState.next = touchedState;
            touchedState.next = touchState;
            addState(touchState);
            addState(touchedState);
            initialState = touchState;
        }
        private class TouchState : AutomataState
        {
            public AutomataState next;
            protected AutomataBankBasicTouches input;
            public TouchState(TestAutomata automata) : base(automata) { }
            /// <summary>
            /// Uses the first AutomataBankBasicTouches in eventBanks, which OnRegister and
            /// OnUnRegister then rely on.
            /// </summary>
            protected override void OnAcquire()
            {
                foreach(object o in automata.eventBanks)
                {
                    if(o is AutomataBankBasicTouches)
                    {
                        input = o as AutomataBankBasicTouches;
                        break;
                    }
                }
            }
            protected override void OnRegister()
            {
                input.BeginTouchDelegate += touched;
            }
            /// <summary>
            /// The touch data is ignored, and any matching event moves to next.
            /// </summary>
            protected void touched(Touch touch)
            {
                automata.setState(next);
            }
            protected override void OnEnter()
            {
                Debug.Log("not touched");
            }
            protected override void OnUnRegister()
            {
                input.BeginTouchDelegate -= touched;
            }
        }


        private class TouchedState : TouchState
        {
            public TouchedState(TestAutomata automata) : base(automata) { }
            /// <summary>
            /// This replaces the base subscription rather than adding to it, so a new touch
            /// beginning is not heard while in this state. OnUnRegister below removes the same
            /// handlers.
            /// </summary>
            protected override void OnRegister()
            {
                input.EndTouchDelegate += touched;
                input.CancelTouchDelegate += touched;
            }
            protected override void OnEnter()
            {
                Debug.Log("touched");
            }
            protected override void OnUnRegister()
            {
                input.EndTouchDelegate -= touched;
                input.CancelTouchDelegate -= touched;
            }
        }
    }
}
