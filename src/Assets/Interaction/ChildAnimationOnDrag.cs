/*
 * Turns a sponge into a drag tool that washes the child. While the drag hovers over the body or
 * face area, elapsed time accumulates as wash and a coroutine spawns Drop objects at the finger;
 * entering or leaving the face switches the child's washingFace state. A stroke ends on release,
 * when its wash reaches maxDragPoints, or when the total reaches washPoints. stop then banks the
 * stroke and returns the sponge, and once the total is reached it completes current objectives,
 * marks washBaby completed and goes back through the BackStack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChildAnimationOnDrag : MonoBehaviour, DragGesture.IDragGesture {
	public InputHighlighterButton.DraggingType type = InputHighlighterButton.DraggingType.Wash;

	public DropArea mainArea;
	public DropArea faceArea;
	public Transform child;
	public Camera dragCamera;
	public float targetDepth;
	public float targetSize = 0.2f;

	public float washPoints = 12;
	public float maxDragPoints = 4;

	public InputObject input;
	public InputObject soap;

	protected CharacterBase characterBase;
	protected string anim; 
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;

	public bool started;
	public bool inDrop;

	public Drop drop;
	public Objective[] objectives;
	public MonoBehaviour backObject;
	public float dropMinTime = 0.2f;
	public float dropMaxTime = 1.0f;

	public WashBaby washBaby;

	/// <summary>
	/// washed is the total over finished strokes, while currentWash is the stroke in progress and
	/// is only added to washed in stop.
	/// </summary>
	protected float washed;
	protected float currentWash;
	protected float oldTime;
	protected bool face;
	protected BackStack backStack;

	protected HashSet<Drop> drops = new HashSet<Drop>();
	protected Vector2 currentPosition;

	public int spongeLayer = 5;
	protected int originalLayer;

	protected void Awake() {
		this.originalLayer = this.gameObject.layer;
	}

	/// <summary>
	/// Captures the resting position and scale that each stroke starts from and returns to, and the
	/// BackStack that drag locks and stop unlocks.
	/// </summary>
	protected void startWash() {
		this.washed = 0;
		this.position = transform.position;
		this.size = transform.localScale;
		this.backStack = BackStack.getBackStack();
		gameObject.layer = this.originalLayer;
	}

	/// <summary>
	/// Unlocks the back stack, turns input off and turns soap back on even when no stroke was
	/// running.
	/// </summary>
	protected void stop(bool goBack = false) {
		backStack.locked = false;

		input.enabled = false;
		soap.enabled = true;

		if(!started) return;

		started = false;
		washed += currentWash;
		currentWash = 0;
		transform.position = position;
		transform.localScale = size;

		// The face animation is cleared unless washing has just been finished without goBack.
		if(face) {
			if(washed < washPoints || goBack) {
				CharacterBase c = child.GetComponentInChildren<CharacterBase>();
				CharacterBase.State st = c.state;
				st.washingFace = false;
				c.state = st;
				c.setupAnimationNow();
			}
		}

		// goBack leaves the screen without completing objectives, while reaching washPoints does
		// both.
		if(washed >= washPoints || goBack) {
			if(washed >= washPoints) {
				foreach(Objective o in this.objectives) {
					if(o.current)
						o.tryDone();
				}
			}

			this.washBaby.completed = true;
			if(this.backObject != null) this.backStack.goBack(this.backObject as IBackStack);
			
		}
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if(info.start) {
			this.backStack.locked = true;
			this.currentWash = 0;
			this.started = true;
			this.inDrop = false;
			this.oldTime = 0;
			screenPosition = dragCamera.WorldToScreenPoint(position);

			transform.localScale *= targetSize;
			this.gameObject.layer = this.spongeLayer;
		}

		if(!started) return;

		// info.deltaTime is treated as time since the drag began, so subtracting the previous
		// value gives the time since the last call. Only time spent over an area counts as wash.
		float dt = info.deltaTime - oldTime;
		oldTime = info.deltaTime;

		DropArea newArea = mainArea.drop(info.endPos);
		DropArea newFaceArea = faceArea.drop(info.endPos);

		bool oldInDrop = this.inDrop;
		// DropArea results convert to bool through UnityEngine.Object, so null means outside.
		this.inDrop = newArea || newFaceArea;
		if(inDrop) {
			currentWash += dt;
			currentPosition = info.endPos;
		}

		// The drop coroutine runs only while the drag is over an area and is restarted on each
		// entry.
		if(this.inDrop != oldInDrop) {
			StopCoroutine("dropGeneration");
			if(this.inDrop) StartCoroutine("dropGeneration");
		}

		// Caps a single stroke; with the defaults of 4 and 12, at least three strokes are needed.
		currentWash = Mathf.Min(currentWash, maxDragPoints);
		 
		if(info.stop || currentWash >= this.maxDragPoints || currentWash + washed >= washPoints) {
			stop();
			this.StopCoroutine("dropGeneration");
			gameObject.layer = this.originalLayer;
			return;
		}

		// The sponge follows the finger: its screen anchor plus the drag offset, placed at
		// targetDepth in front of dragCamera.
		Vector3 realPosition = this.screenPosition + (Vector3)info.delta;
		realPosition.z = targetDepth;

		Vector3 newPos = dragCamera.ScreenToWorldPoint(realPosition);
		transform.position = newPos;

		if(!this.face && newFaceArea) {
			this.face = true;
			CharacterBase c = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State st = c.state;
			st.washingFace = true;
			c.fastState = st;
			c.setupAnimationNow();
		} else if(this.face && !newFaceArea) {
			this.face = false;
			CharacterBase c = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State st = c.state;
			st.washingFace = false;
			c.fastState = st;
			c.setupAnimationNow();
		}
	}

	/// <summary>
	/// Spawns drops at the last in-area finger position after random waits; with the defaults of
	/// 0.2 and 1.0, NextDouble 0.5 gives 0.6 seconds.
	/// </summary>
	protected IEnumerator dropGeneration() {
		System.Random random = new System.Random();
		while(true) {
			yield return new WaitForSeconds((float)random.NextDouble() * (dropMaxTime - dropMinTime) + dropMinTime);
			
			Drop dr = Instantiate(drop);
			drops.Add(dr);
			dr.generator = this;
			dr.setupPosition(this.currentPosition);
		}
	}

	/// <summary>
	/// Called back by a Drop through its generator reference.
	/// </summary>
	public void removeDrop(Drop drop) {
		drops.Remove(drop);
		Destroy(drop.gameObject);
	}

	public void destroyDrops() {
		foreach(Drop d in drops) {
			Destroy(d.gameObject);
		}

		this.drops = new HashSet<Drop>();
	}
}
