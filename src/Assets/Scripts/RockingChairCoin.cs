/*
 * Coin on a chair. front chooses whether the rocking position must reach coinPosition or fall to 1
 * minus it.
 */
using UnityEngine;

public class RockingChairCoin : MonoBehaviour {
	public bool front;
	public float coinPosition = 0.9f;
}
