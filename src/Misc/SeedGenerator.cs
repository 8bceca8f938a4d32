/*
 * Returns non-negative random integers from one System.Random created with the component.
 */
using UnityEngine;

public class SeedGenerator : MonoBehaviour {

	protected System.Random		rand = new System.Random();

	public int getSeed () {
		return rand.Next ();
	}

}
