/*
 * Exposes an inspector-editable array of game objects and has no behavior.
 */
using UnityEngine;

public class PrefabList : MonoBehaviour {
	public GameObject [] list;
}
