/*
 * Only when endTutorial is set, it expands the quilt using the game and room data from the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceSetupQuilt : SequenceAction {
public DragAnimation quilt;
public Transform baby;
public bool endTutorial;
public string roomDataString = "room";
public string gameDataString = "game";

public override IEnumerator act(SwapScene scene) {
	if(endTutorial) {
		GameData game = scene.data[gameDataString].data as GameData;
		RoomData room = scene.data[roomDataString].data as RoomData;
		// A tutorial game always expands the quilt; otherwise the room's quiltExpanded value
		// decides.
		if(game.withTutorial)
			quilt.expand(true, false, -1f);
		else
			quilt.expand(room.quiltExpanded, false, -1f);
	}
	yield break;
}

}
