/*
 * Values on a chair prefab: the rocker index, baby anchor, rocking clip and coins, all read by
 * RockingChairAction.
 */
using UnityEngine;

public class RockingChairInGame : MonoBehaviour {
	public int rocker;

	public Transform babyPosition;
	public Animation rockingAnimation;

	public RockingChairCoin[] coins;
}
