/*
 * Pacifier item placed on a baby. On instantiation it completes the cryPacifier objective if the
 * baby was crying while awake, then stops the crying and sets the pacifier flag. Deleting the item
 * clears the flag and allows crying again.
 */
using UnityEngine;

public class OggettoCiuccio : Game {
	public string objectiveName = "cryPacifier";

	protected CharacterBase baby;

	protected void instantiated() {
		baby = GetComponentInParent<CharacterBase>();
		// The objective counts only if it is the current one. An empty objectiveName skips the
		// lookup entirely.
		if (baby.state.crying && !baby.state.sleeping && objectiveName != string.Empty) {
			Objective objective = SwapScene.GetScene(null).objectiveManager.objectives[objectiveName];
			if (objective.current) {
				objective.done = true;
			}
		}

		// While sleepNowActived is set, both the pacifier flag and stopCry are skipped, and
		// deleted leaves the state untouched.
		if (!baby.sleepNowActived) {
			baby.stopCry();
			CharacterBase.State state = baby.state;
			if (!state.pacifier) {
				state.pacifier = true;
				baby.state = state;
			}
		}
	}

	protected void deleted() {
		CharacterBase.State state = baby.state;
		if (state.pacifier && !baby.sleepNowActived) {
			baby.canStartCry();
			state.pacifier = false;
			baby.state = state;
		}
	}
}
