/*
 * Holds only an inspector reference to a HugBaby as target.
 */
using UnityEngine;

public class HugRoute : MonoBehaviour {

	public HugBaby target;
}
