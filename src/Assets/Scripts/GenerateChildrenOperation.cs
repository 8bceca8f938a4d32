/*
 * Hook that GenerateChildrenOutdoor.Start runs after the outdoor baby exists.
 */
using UnityEngine;

public abstract class GenerateChildrenOperation : MonoBehaviour {

	public abstract void operate ();

}
