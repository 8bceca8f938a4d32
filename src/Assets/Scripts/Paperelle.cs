/*
 * Duck game. init claims one random free slot as its route, and objectiveSetup completes the
 * assigned objective.
 */
using UnityEngine;

using System;
using System.Linq;

[RequireComponent(typeof(AudioSource))]
public class Paperelle : Game {

	public SlotPositioning[] slots;
	public Objective objective;

	protected System.Random r = new System.Random();

	public void objectiveSetup() {
		if (objective != null) {
			// The objective is marked done only while it is the current one.
			if (objective.current) {
				objective.done = true;
			}
		}
	}

	public override void init(SlotPositioningGames slotPositioning) {
		// Shuffles the free slots by sorting on random keys. If none are free, init returns and no
		// route is assigned.
		SlotPositioning[] noObjectSlots = slots.Where(x => !x.withObject).OrderBy(x => r.Next(0, slots.Length)).ToArray();
		if (noObjectSlots.Length == 0) {
			return;
		}
		
		noObjectSlots[0].withObject = true;
		noObjectSlots[0].paperelle = this;
		slotPositioning.slotPositioningRoute = noObjectSlots[0];	
	}
}
