/*
 * Drives a list of child automata side by side as one state. Acquiring the state creates and
 * acquires every child, entering plays them all, exiting quits each one externally, and releasing
 * releases then destroys them. Children added later go through refreshAutomata, which matches them
 * to the state's current lifecycle.
 */
using UnityEngine;
using System.Collections.Generic;

/* All the child automatas are running at the same time. */
public class ParallelAutomata : AutomataState {
	public List<Automata> automatas;

	public ParallelAutomata(Automata parent, List<Automata> automs = null) : base( parent ) {
		if ( automs == null ){
			automatas = new List<Automata>();
		} else {
			automatas = automs;
		}
	}

	/// <summary>
	/// Uses the base state's acquired and entered flags so a late child catches up. If the state is
	/// acquired, the child is created and acquired; otherwise it is released and destroyed. If the
	/// state is already entered, the child also starts playing, unless entering is false.
	/// </summary>
	public void refreshAutomata( Automata automata, bool entering = true ){
		if ( acquired ){
			automata.Create();
			automata.Acquire();
		} else {
			automata.Release();
			automata.Destroy();
		}
		if ( entered ){
			if ( entering ){
				automata.Play();
			}
		}
	}
	
	public void AddAutomata( Automata automata ){
		automatas.Add( automata );
		refreshAutomata( automata );
	}

	protected override void OnAcquire(){
		foreach( var automata in automatas ){
			automata.Create();
			automata.Acquire();
		}
	}

	protected override void OnRelease() {
		foreach( var automata in automatas ){
			automata.Release();
			automata.Destroy();
		}
	}

	protected override void OnEnter() {
		foreach( var automata in automatas ){
			automata.Play();
		}
	}

	protected override void OnExit() {
		foreach( var automata in automatas ){
			automata.ExternQuit();
		}
	}
}
