/*
 * Builds an automaton with no event banks and three states, then creates and plays it. Each state
 * logs its message on entry and immediately sets its transizione, so the chain runs s1 to s2 to
 * s3.
 */
using UnityEngine;
using System.Collections;

public class testAutomata : MonoBehaviour {
	// Use this for initialization
	void Start () {
		TestAutomata a=new TestAutomata(new ArrayList());
        a.Create();
        a.Play();
	}
    class TestAutomata:Automata
    {
        
        public TestAutomata(ArrayList banks):base(banks)
        {
        }
        public override void OnCreate()
        {
            State s1 = new State(this, "s1");
            State s2 = new State(this, "s2");
            State s3 = new State(this, "s3");
            // s3's transizione is left unset, so entering s3 passes null to setState.
            s1.transizione = s2;
            s2.transizione = s3;
            addState(s1);
            addState(s2);
            addState(s3);
            initialState = s1;
        }
        private class State : AutomataState
        {
            private string messaggio;
            public AutomataState transizione;
            public State(Automata p, string msg)
                : base(p)
            {
                messaggio = msg;
            }
            protected override void OnEnter()
            {
                Debug.Log(messaggio);
                automata.setState(transizione);
            }
        }
    }
}
