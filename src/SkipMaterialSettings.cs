/*
 * Attaching this component runs nothing, since its Start and Update bodies are empty.
 */
using UnityEngine;

public class SkipMaterialSettings : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
