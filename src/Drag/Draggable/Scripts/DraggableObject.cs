/*
 * Forwards drag gestures to its manager. At drag start it records the offset between the touch and
 * its own screen position. It then asks the manager to move it to the touch point minus that
 * offset.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DraggableObject : MonoBehaviour, DragGesture.IDragGesture {
	
	public BoxCollider collider {
		get;
		protected set;
	}

	public int maximumNumber = 3;
	public bool getManager;
	public GameObject target;

	protected DraggableObjectManager manager;
	protected Vector2 correction;

	protected void Awake(){
		setup (getManager ? GetComponentInParent<DraggableObjectManager>() : null);
	}

	public void setup(DraggableObjectManager m){
		collider = GetComponent<BoxCollider> ();
		manager = m;
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if (info.start) {
			correction = manager.correction(this, info.startPos);
		}
		manager.move (this, info.endPos - correction, this);
	}
}
