/*
 * Drives a feeding spoon, and the back stack stays locked for the length of the drag. The spoon
 * must first pass over plateArea to load food, which shows foodMesh, plays its sound and updates
 * the plate fill. Loaded and over faceArea, it counts as at the mouth: the child gets
 * highChairFeedReady and a coroutine may spawn DropSpoon objects. On release over the face,
 * tryToEat decides whether the bite is taken, and the child's state gets the accepted or refused
 * flag. On every release the plate fill is reset and the food is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChildAnimationOnDragSpoon : MonoBehaviour, DragGesture.IDragGesture {
	public DropArea faceArea;
	public DropArea plateArea;
	public Transform child;
	public Camera dragCamera;
	public float targetDepth;
	public float targetSize = 0.2f;

	public InputObject input;
	public InputObject spoon;

	public Renderer foodMesh;

	protected CharacterBase characterBase;
	protected string anim; 
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;
	protected bool inPlate = false;

	public bool started;
	public bool inDrop;

	public DropSpoon drop;
	public MonoBehaviour backObject;
	public HighChairAction highChair;
	public float dropMinTime = 0.2f;
	public float dropMaxTime = 1.0f;

	protected bool face;
	protected BackStack backStack;

	protected HashSet<DropSpoon> drops = new HashSet<DropSpoon>();
	protected Vector2 currentPosition;

	public int spoonLayer = 5;
	protected int originalLayer;

	/// <summary>
	/// Plate fill is the number of spoons used, plus one while a spoonful is loaded, divided by the
	/// last index of spoonsNumbers. For example, 2 spoons with one loaded and 5 entries give 3 / 4
	/// = 0.75.
	/// </summary>
	protected void setupPlate(bool spoonAdded) {
		float c = highChair.spoons + ((spoonAdded)?1:0);
		float alpha = c / (highChair.spoonsNumbers.Length - 1);
		this.highChair.setupPlate( alpha );
	}

	protected void Awake() {
		this.originalLayer = this.gameObject.layer;
        // Also fetched here because drag locks the back stack before startFeed runs.
        this.backStack = BackStack.getBackStack();
	}

	/// <summary>
	/// Looks up CharacterBase on first use and writes the modified state back through the property.
	/// </summary>
	protected void feedingAnimation(bool inFace) {
		if(this.characterBase == null) {
			this.characterBase = this.child.GetComponentInChildren<CharacterBase>();
		}

		CharacterBase.State s = this.characterBase.state;
		s.highChairFeedReady = inFace;
		this.characterBase.state = s;
	}

	protected void startFeed() {
		this.position = transform.position;
		this.size = transform.localScale;
		this.backStack = BackStack.getBackStack();
		gameObject.layer = this.originalLayer;
	}

	protected void stop(bool goBack = false) {
        this.backStack.locked = false;
		if(!started) return;

		started = false;
		transform.position = position;
		transform.localScale = size;

		feedingAnimation(false);
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if(info.start) {
            this.backStack.locked = true;
			started = true;
			this.inDrop = false;
			this.inPlate = false;
			this.foodMesh.enabled = false;
            // Must run before the next line, which converts the freshly captured rest position to
            // screen space.
            startFeed();
			screenPosition = dragCamera.WorldToScreenPoint(position);

			transform.localScale *= targetSize;
			this.gameObject.layer = this.spoonLayer;
		}

		if(!started) return;

		bool oldInDrop = this.inDrop;
		bool oldInPlate = this.inPlate;

		// inPlate can only turn on within a drag, so once dipped the spoon stays loaded until
		// release.
		this.inPlate |= plateArea.drop(info.endPos);
		this.inDrop = this.inPlate && faceArea.drop(info.endPos);

		if(this.inPlate != oldInPlate) {
			if(this.inPlate) {
				// foodMesh was hidden at drag start, so this runs once per drag.
				if(!this.foodMesh.enabled) {
					this.GetComponent<AudioSource>().Play();
					this.foodMesh.enabled = true;
					this.setupPlate(true);
				}
			}
		}

		if(inDrop) {
			currentPosition = info.endPos;
		}

		if(this.inDrop != oldInDrop) {
			StopCoroutine("dropGeneration");
			if(this.inDrop) StartCoroutine("dropGeneration");
		}
		 
		if(info.stop) {
			stop();
			this.StopCoroutine("dropGeneration");
			gameObject.layer = this.originalLayer;

			// inDrop was computed at the release point, so only a loaded spoon released over the
			// face feeds.
			if(this.inDrop) {
				
				bool accepted = this.highChair.tryToEat();

				if(this.characterBase == null) {
					this.characterBase = this.child.GetComponentInChildren<CharacterBase>();
				}

				CharacterBase.State s = this.characterBase.state;
				s.highChairFeedAccepted = accepted;
				s.highChairFeedRefused = !accepted;
				this.characterBase.state = s;
			}

			this.setupPlate(false);
			this.foodMesh.enabled = false;

			return;
		}

		Vector3 realPosition = screenPosition + (Vector3)info.delta;
		realPosition.z = targetDepth;

		Vector3 newPos = dragCamera.ScreenToWorldPoint(realPosition);
		transform.position = newPos;

		if(!this.face && this.inDrop) {
			this.face = true;
			this.feedingAnimation(true);
		} else if(this.face && !this.inDrop) {
			this.face = false;
			this.feedingAnimation(false);
		}
	}

	/// <summary>
	/// Without a drop prefab nothing is spawned; otherwise it waits between dropMinTime and
	/// dropMaxTime before each drop.
	/// </summary>
	protected IEnumerator dropGeneration() {
		if(this.drop == null) yield break;

		System.Random random = new System.Random();
		while(true) {
			yield return new WaitForSeconds((float)random.NextDouble() * (dropMaxTime - dropMinTime) + dropMinTime);
			
			DropSpoon dr = Instantiate(drop);
			drops.Add(dr);
			dr.generator = this;
			dr.setupPosition(this.currentPosition);
		}
	}

	public void removeDrop(DropSpoon drop) {
		drops.Remove(drop);
		Destroy(drop.gameObject);
	}

	public void destroyDrops() {
		foreach(DropSpoon d in drops) {
			Destroy(d.gameObject);
		}

		this.drops = new HashSet<DropSpoon>();
	}
}
