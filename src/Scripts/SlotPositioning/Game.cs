/*
 * Base for slot-positioning games, with empty init, start and stop hooks for subclasses to
 * override.
 */
using UnityEngine;

public class Game : MonoBehaviour {

	public virtual void init(SlotPositioningGames slotPositioning){
	}

	public virtual void start(SlotPositioningGames slotPositioning){
	}

	public virtual void stop(SlotPositioningGames slotPositioning){
	}
}
