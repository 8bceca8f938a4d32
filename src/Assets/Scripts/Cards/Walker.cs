/*
 * Starts the game by loading the prefab named by walker from Resources, handing it to
 * WalkerAction, then playing the animation.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

[RequireComponent(typeof(AudioSource))]
public class Walker : Game
{
	public string walker;
	public PlayAnimation playAnimation;
	public WalkerAction walkerAction;

	public override void init(SlotPositioningGames slotPositioning) 
	{
		walkerAction.setup(Resources.Load<GameObject>(walker));
		playAnimation.act();
	}
}
