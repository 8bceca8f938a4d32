/*
 * Wraps a single child automaton as one state of a parent automaton. Acquire and release create or
 * destroy the child, exit quits it, and reset resets it. On each entry after the first, the child
 * is reset when automaticReset is set, so it restarts instead of resuming. A caller can request
 * that the next entry run through EnterSavingState with a chosen reset flag.
 */
using UnityEngine;

public class ParentAutomata : AutomataState {
	public bool automaticReset;
	
	private Automata childAutomata;
	
	private bool enteredOneTime;
	private bool nextStateEnterSaving;
	private bool nextStateAutomaticReset;
	
	public ParentAutomata(Automata parent, Automata child, bool autoReset = true) : base(parent){
		childAutomata = child;
		automaticReset = autoReset;
		enteredOneTime = false;
		nextStateEnterSaving = false;
		nextStateAutomaticReset = false;
	}
	
	protected override void OnAcquire(){
		childAutomata.Create();
		childAutomata.Acquire();
	}
	
	protected override void OnRelease() {
		childAutomata.Release();
		childAutomata.Destroy();
	}
	
	/// <summary>
	/// A pending request from NextStateEnterSavingState is used once, because the flag is cleared
	/// before EnterSavingState runs.
	/// </summary>
	protected override void OnEnter() {
		if ( nextStateEnterSaving ){
			nextStateEnterSaving = false;
			EnterSavingState( nextStateAutomaticReset );
		} else {
			// The first entry never resets, because enteredOneTime is still false at that point.
			if ( automaticReset && enteredOneTime ){
				childAutomata.Reset();
			}
			enteredOneTime = true;
			childAutomata.Play();
		}
	}
	
	public void NextStateEnterSavingState( bool autoReset = false  ){
		nextStateEnterSaving = true;
		nextStateAutomaticReset = autoReset;
	}
	
	public void EnterSavingState( bool autoReset = false ){
		/* Activate preserving state. */
		bool lastAutomaticReset = automaticReset;
		// automaticReset is swapped only for the length of Enter and restored afterwards. Passing
		// false therefore keeps the child's progress for this one entry.
		automaticReset = autoReset;		
		Enter();
		automaticReset = lastAutomaticReset; 
	}

	protected override void OnExit() {
		childAutomata.Quit();
	}

	protected override void OnReset() {
		childAutomata.Reset();
	}
	
}
