using UnityEngine;

/* This is an example class which just sets the sprite material . */
public class ChangeMaterial : MonoBehaviour {
	public Material material;
	public Renderer [] renderers;
	public bool onlyNight;

	// Use this for initialization
	protected void Start () {
		// Skipped by day when onlyNight is set. Only each renderer's first material slot is
		// replaced.
		if ( onlyNight && ! GenerateChildren.isNight ){
			return;
		}
		
		foreach ( Renderer renderer in renderers ){
			renderer.material = material;
		}
	}
	
}
