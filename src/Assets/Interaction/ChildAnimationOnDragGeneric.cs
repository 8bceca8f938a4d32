/*
 * Drag handler for an object that can be given to the baby. During the drag it shrinks, follows
 * the finger and hides disableObjects, and the AreaSelector highlights the baby while the drag is
 * over babyArea. On release the object returns to where it started and the highlight is cleared.
 * Only if the last move before release was over the baby, a draggedObject message carrying this
 * component is broadcast to receiver, or to this GameObject when none is set.
 */
using UnityEngine;

public class ChildAnimationOnDragGeneric : MonoBehaviour, DragGesture.IDragGesture {
	public DropArea babyArea;
	public Transform child;
	public Camera dragCamera;
	public float targetDepth;
	public float targetSize = 0.2f;

	protected CharacterBase characterBase;
	protected string anim; 
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;

	public AreaSelector dispatcher;
	public GameObject receiver;
	public GameObject[] disableObjects; 

	[HideInInspector]
	public bool started;
	[HideInInspector]
	public bool inDrop;
	public Transform babyTransform;

	public int layer = 5;
	protected int currentLevel;
	protected int originalLayer;
	protected bool baby;

	protected Vector2 currentPosition;
	
	protected void Awake() {
		this.originalLayer = this.gameObject.layer;
	}

	/// <summary>
	/// Restores the original layer before broadcasting, and only a drag that ended over the baby
	/// triggers the message.
	/// </summary>
	protected void doAction() {
		gameObject.layer = this.originalLayer;
		if(this.receiver == null) this.receiver = this.gameObject;
		if(baby) this.receiver.BroadcastMessage("draggedObject", this, SendMessageOptions.DontRequireReceiver);
	}

	protected void stop(bool goBack = false) {
		if(!started) return;

		started = false;
		transform.position = position;
		transform.localScale = size;
		dispatcher.selectArea(false, this.babyTransform);
		doAction();
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if(info.start) {
			started = true;
			this.inDrop = false;
			this.baby = false;

			position = transform.position;
			size = transform.localScale;

			// The layer is re-read at each drag start, so stop and the release branch restore
			// whatever layer the object had then.
			originalLayer = gameObject.layer;
			gameObject.layer = layer;

			screenPosition = dragCamera.WorldToScreenPoint(position);
			transform.localScale *= targetSize;
			gameObject.layer = layer;

			foreach(GameObject o in this.disableObjects) o.SetActive(false);
		}

		if(!started) return;

		this.inDrop = babyArea.drop(info.endPos);
		if(inDrop) {
			currentPosition = info.endPos;
		}

		// Returns before the highlight update below, so baby still holds the result of the
		// previous move when stop reads it.
		if(info.stop) {
			stop();

			gameObject.layer = this.originalLayer;
			foreach(GameObject o in this.disableObjects) o.SetActive(true);

			return;
		}

		// Follows the finger from the starting screen point at a fixed depth in front of
		// dragCamera.
		Vector3 realPosition = screenPosition + (Vector3)info.delta;
		realPosition.z = targetDepth;

		Vector3 newPos = dragCamera.ScreenToWorldPoint(realPosition);
		transform.position = newPos;

		if(!this.baby && this.inDrop) {
			this.baby = true;
			dispatcher.selectArea(true, this.babyTransform);
		} else if(this.baby && !this.inDrop) {
			this.baby = false;
			dispatcher.selectArea(false, this.babyTransform);
		}
	}
}
