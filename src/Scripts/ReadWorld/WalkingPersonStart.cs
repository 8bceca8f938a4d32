/*
 * Starts the linked WalkingPerson's two animations when a dynamic collider reaches this trigger
 * before the person has been hit. It then deactivates walkingPersonTarget after destroyTime
 * seconds.
 */
using UnityEngine;

public class WalkingPersonStart : MonoBehaviour {
	[HideInInspector] public WalkingPerson walkingPerson;
	public float destroyTime = 100;
	public GameObject walkingPersonTarget;
    
	protected void dynamicCollision ( DynamicCollider dynCollider ) {
		if ( walkingPerson.firstTime ){
			walkingPerson.anim.Play();
            walkingPerson.secondAnim.Play();
			walkingPerson.started = true;
			Invoke("destroyPerson", destroyTime);
		}
	}

	protected void destroyPerson(){
		walkingPersonTarget.SetActive(false);
	}
}
