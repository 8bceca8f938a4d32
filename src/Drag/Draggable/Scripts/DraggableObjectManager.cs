/*
 * Tracks draggable objects on a box surface and moves them without overlap. move tries screen
 * points from the requested one back toward the object's current screen point and raycasts each
 * onto the surface. It takes the first hit where testPosition finds no overlap with the other
 * objects, the extra boxes and the walker. If no point fits, the object returns to where it was.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public class DraggableObjectManager : MonoBehaviour {

	public List<DraggableObject> objects {
		get;
		protected set;
	}

	public BoxCollider boxCollider;
	public Camera camera;
	public WalkerInGame walker;
	public BoxCollider[] extraBoxes;
	public int segments = 16;

	protected void Awake(){
		if (camera == null) {
			camera = Camera.main;
		}
		objects = new List<DraggableObject>();
	}

	public List<InputObject> add(GameObject prefab, Transform reference){
		GameObject go = Instantiate(prefab, reference.position, reference.rotation);

		DraggableObject dbj = Utilities.Utilities.getChild<DraggableObject>(go);
		dbj.transform.parent = reference;
		dbj.setup(this);
		objects.Add(dbj);
		return Utilities.Utilities.getChildren<InputObject>(go);
	}

	public void deleteAll(){
		foreach (DraggableObject o in objects) {
			Destroy(o.target == null ? o.gameObject : o.target);
		}
		// After destruction, the list is rebuilt from draggables found under this object, inactive
		// ones included.
		objects = new List<DraggableObject>(GetComponentsInChildren<DraggableObject>(true));
	}

	public void move(DraggableObject obj, Vector2 position, DraggableObject exclude){
		Vector3 oldPosition = obj.transform.position;
		Vector2 reference = camera.WorldToScreenPoint(oldPosition);

		// With 16 segments t is 1/16: i = 0 tries the requested point itself, i = 15 is 15/16 of
		// the way back, and the old point itself is never tried.
		float t = 1f/segments;

		for (int i = 0; i < segments; i++) {
			Vector2 aux = Vector2.Lerp(position, reference, t*i);

			Ray ray = camera.ScreenPointToRay(aux);
			RaycastHit rh;
			bool intersect = boxCollider.Raycast(ray, out rh, Mathf.Infinity);
			if (!intersect) {
				continue;
			}

			obj.transform.position = rh.point;
			if (testPosition(obj.collider, exclude)){
				continue;
			}
			return;
		}

		// Reached only when no candidate both hit the surface and was free of overlap.
		obj.transform.position = oldPosition;
	}

	public bool testPosition(BoxCollider collider, DraggableObject exclude = null){
		foreach (DraggableObject dbj in objects) {
			if (dbj == exclude) {
				continue;
			}

			if (testColliders(dbj.collider, collider)) {
				return true;
			}
		}

		foreach (BoxCollider b in extraBoxes) {
			if (testColliders(b, collider)) {
				return true;
			}
		}

		// The walker is checked only when a dragged object is excluded, against its collider and
		// against its flattened footprint.
		if (walker && exclude != null) {
			if (testColliders(walker.collider, collider)) {
				return true;
			}
			
			if (testColliders(walker.flatCollider, Utilities.Utilities.flat(collider))) {
				return true;
			}
		}

		return false;
	}

	protected bool testColliders(BoxCollider a, BoxCollider b){
		// A collider is never counted as overlapping itself.
		if (a == b) {
			return false;
		}

		return Utilities.Utilities.intersectingRects(Utilities.Utilities.flat(a), Utilities.Utilities.flat(b));
	}

	protected bool testColliders(RotableRect a, RotableRect b){
		return Utilities.Utilities.intersectingRects(a, b);
	}

	public Vector2 correction(DraggableObject obj, Vector2 position){
		// Screen-space offset of the touch from the object's centre, kept by DraggableObject so
		// the grab point stays under the finger.
		return position - (Vector2)camera.WorldToScreenPoint(obj.transform.position);
	}
}
