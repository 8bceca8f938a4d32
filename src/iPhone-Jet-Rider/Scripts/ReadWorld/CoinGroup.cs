/*
 * Group id; CoinGenerator places at most one coin per id.
 */
using UnityEngine;

public class CoinGroup : MonoBehaviour {
    public int group;
}
