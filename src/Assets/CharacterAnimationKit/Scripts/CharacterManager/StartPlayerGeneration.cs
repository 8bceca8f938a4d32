/*
 * On start, calls PlayerGenerator.Create with this object's CharacterAnimator once, then disables
 * itself.
 */
using UnityEngine;
[RequireComponent(typeof(PlayerGenerator))]
[RequireComponent(typeof(CharacterAnimator))]
public class StartPlayerGeneration : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GetComponent<PlayerGenerator>().Create(GetComponent<CharacterAnimator>());
		enabled=false;
	}
}
