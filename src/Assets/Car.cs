/*
 * Game whose init loads the prefab named car from Resources, hands it to carAction.setup, then
 * starts playAnimation.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Car : Game
{
	public PlayAnimation playAnimation;
	public CarAction carAction;
  public string car;

  public override void init(SlotPositioningGames slotPositioning)
  {
    carAction.setup( Resources.Load<GameObject>(car) );
  	playAnimation.act();
  }
}
