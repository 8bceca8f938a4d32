/*
 * On a touch gesture, resets the parent TouchSpriteManager if there is one, then runs the Act
 * component found on obj, but only while this object's sprite reports itself active.
 */
using UnityEngine;

[RequireComponent (typeof (ManageSpriteInScene))]
public class TriggerActionSprite : MonoBehaviour, TouchGesture.ITouchGesture {
	public GameObject obj;

	public interface Act {
		void act ();
	}

	protected Act act;

	protected ManageSpriteInScene sprite;

	protected TouchSpriteManager manager;

	protected void Start () {
		act = obj.GetComponent<Act> ();
		sprite = GetComponent<ManageSpriteInScene> ();
		manager = GetComponentInParent <TouchSpriteManager> ();
	}

	void TouchGesture.ITouchGesture.act () {
		if (manager != null) {
			manager.setup (false);
		}
		if (sprite.actived ()) {
			act.act ();
		}
	}
}
