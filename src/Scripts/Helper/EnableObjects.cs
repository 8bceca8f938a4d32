/*
 * Reacts to the dynamicCollision and dynamicCollisionExit messages broadcast by DynamicCollider.
 * Entering sets every listed object's active state to enable, and leaving sets the opposite. With
 * onlyNight, nothing happens unless GenerateChildren.isNight is set.
 */
using UnityEngine;

public class EnableObjects : MonoBehaviour {
	public GameObject [] objects;
	public bool enable;
	public bool onlyNight;

	protected void dynamicCollision(){
		if ( onlyNight && ! GenerateChildren.isNight ){
			return;
		}
		
		foreach ( var obj in objects ){
			obj.SetActive(enable);
		}
	}

	protected void dynamicCollisionExit(){
		if ( onlyNight && ! GenerateChildren.isNight ){
			return;
		}
		
		foreach ( var obj in objects ){
			obj.SetActive(!enable);
		}
	}
}
