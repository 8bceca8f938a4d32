/*
 * A state that, on entering, immediately switches the automata back to a saved ParentAutomata.
 * Before switching, it tells that ParentAutomata not to save state on this next entry.
 */
using UnityEngine;

public class RestoreStateAutomata : AutomataState {

	ParentAutomata restoreState;

	public RestoreStateAutomata(Automata automata, ParentAutomata state) : base(automata) {
		restoreState = state;
	}

	protected override void OnEnter() {
		// The flag is set before setState so that it is already in place when the switch happens.
		restoreState.NextStateEnterSavingState(false);
		automata.setState(restoreState);
	}

}
