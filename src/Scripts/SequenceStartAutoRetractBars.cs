/*
 * Starts auto-retraction on each bar, first expanding it instantly when alwaysStartExpanded is set
 * or the game has neither an account nor a tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceStartAutoRetractBars : SequenceAction {
public BarDragInfo[] bars;
public string gameDataString = "game";
public bool alwaysStartExpanded = true;

public override IEnumerator act(SwapScene scene) {
	GameData game = scene.data[gameDataString].data as GameData;
	foreach(BarDragInfo bar in bars) {
		if(alwaysStartExpanded || (!game.withAccount && !game.withTutorial))
			bar.instantExpansion(true);
		bar.startAutoRetract();
	}
	yield break;
}

}
