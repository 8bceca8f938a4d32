/*
 * On the first dynamicCollision, rewinds and plays every listed animation and plays this object's
 * AudioSource if present. Once played is set, later collisions are ignored.
 */
using UnityEngine;

public class StartAnimation : MonoBehaviour {
	public Animation [] animations;
	protected bool played;
	
	protected void dynamicCollision ( DynamicCollider dynCollider ) {
		if ( played ){
			return;
		}

		foreach( var animation in animations ){
            animation.Rewind();
            animation.Play();
			
			if ( GetComponent<AudioSource>() != null ){
				GetComponent<AudioSource>().Play();
			}
			
			played = true;
		}
	}
}
