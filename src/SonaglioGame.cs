/*
 * Forwards Game start and stop to the linked Sonaglio, ignoring the slot positioning argument.
 */
using UnityEngine;

public class SonaglioGame : Game {
	public Sonaglio sonaglio;

	public override void start(SlotPositioningGames slotPositioning) {
		sonaglio.start();
	}

	public override void stop(SlotPositioningGames slotPositioning) {
		sonaglio.stop();
	}
}
