/*
 * Component with no fields whose Start and Update do nothing.
 */
using UnityEngine;

public class MilkReference : MonoBehaviour {

	private void Start() {
		
	}
	
	private void Update() {
		
	}

}
