/*
 * Game that on init loads the chair prefab named by rockingChair, hands it to RockingChairAction,
 * and starts playAnimation.
 */
using UnityEngine;

public class RockingChair : Game {
	
	public PlayAnimation playAnimation;

	public RockingChairAction rockingChairAction;
	public string rockingChair;

	public override void init(SlotPositioningGames slotPositioning) {
		rockingChairAction.setup(Resources.Load<GameObject>(rockingChair));
		playAnimation.act();
	}
}
