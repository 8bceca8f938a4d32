/*
 * Keeps this transform's local position fixed at its Start value every frame. It relays trigger
 * enter and exit as dynamicCollision and dynamicCollisionExit broadcasts to the other object and
 * its children. It passes itself, so receivers can read its coins and points monitors.
 */
using UnityEngine;

public class DynamicCollider : MonoBehaviour {
    public TextMonitor coins;
    public TextMonitor points;
	protected Vector3 pos;

    protected void Start(){
		pos = transform.localPosition;
	}

	protected void Update(){
		transform.localPosition = pos;
	}

	protected void OnTriggerEnter( Collider collider ){ 
		collider.BroadcastMessage( "dynamicCollision", this, SendMessageOptions.DontRequireReceiver );
	}
    
    protected void OnTriggerExit( Collider collider ){
		collider.BroadcastMessage( "dynamicCollisionExit", this, SendMessageOptions.DontRequireReceiver );    
    }
}
