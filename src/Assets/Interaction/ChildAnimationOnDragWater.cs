/*
 * Handles a cup of water dragged to the baby. It follows the finger, and the AreaSelector
 * highlights the baby while the drag is over babyArea. A release over the baby moves
 * waterReference to the next entry of waterLevels, awards a high-chair bonus, sets
 * highChairFeedWater and hides targetsHidden. Water input then stays disabled until the baby
 * reports the end of one of hiddenAnimations, which shows the targets again. After the last level,
 * input stays off until reset.
 */
using UnityEngine;

public class ChildAnimationOnDragWater : MonoBehaviour, DragGesture.IDragGesture {
	public DropArea babyArea;
	public Transform child;
	public Camera dragCamera;
	public float targetDepth;
	public float targetSize = 0.2f;

	public InputObject input;
	public InputObject water;
	public Transform waterReference;

	public Transform waterMinimum;
	public Transform waterMaximum;
	/// <summary>
	/// Fractions between waterMinimum and waterMaximum, one per level; reaching the last entry ends
	/// drinking.
	/// </summary>
	public float[] waterLevels;

	public ObjectViewerInfo info;
	public HighChairAction highChair;

	public AreaSelector dispatcher;
	public Transform babyTransform;

	protected CharacterBase characterBase;
	protected string anim; 
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;

	protected int currentLevel;

	public bool started;
	public bool inDrop;

	public MonoBehaviour backObject;

	public string[] hiddenAnimations;
	public Renderer[] targetsHidden;

	public int spoonLayer = 5;
	protected int originalLayer;
	protected bool baby;

	protected Vector2 currentPosition;

	protected void Awake() {
		this.originalLayer = this.gameObject.layer;
	}

	protected void startFeed() {
		this.position = transform.position;
		this.size = transform.localScale;
		gameObject.layer = this.originalLayer;
	}

	/// <summary>
	/// Returns to level 0 and re-enables drinking.
	/// </summary>
	public void reset() {
		this.currentLevel = 0;
		waterReference.position = Vector3.Lerp(waterMinimum.position, waterMaximum.position, waterLevels[currentLevel]);
		this.water.enabled = true;
	}

	protected void stop(bool goBack = false) {
		if(!started) return;

		started = false;
		transform.position = position;
		transform.localScale = size;
		this.dispatcher.selectArea(false, this.babyTransform);

		// The level advances only while a later entry exists; with three levels the baby can drink
		// twice (0 to 1, then 1 to 2).
		if( this.baby && currentLevel < waterLevels.Length - 1) {
			waterReference.position = Vector3.Lerp(waterMinimum.position, waterMaximum.position, waterLevels[++currentLevel]);
			this.water.enabled = false;
			// Here info is the ObjectViewerInfo field, not a drag parameter.
			highChair.addBonus(info);
			CharacterBase c = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State st = c.state;
			st.highChairFeedWater = true;
			c.state = st;
			foreach(Renderer r in targetsHidden)
				r.enabled = false;
		}
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if(info.start) {
			started = true;
			this.inDrop = false;
			this.baby = false;
            startFeed();
			screenPosition = dragCamera.WorldToScreenPoint(position);

			transform.localScale *= targetSize;
			this.gameObject.layer = this.spoonLayer;
		}

		if(!started) return;

		this.inDrop = babyArea.drop(info.endPos);
		if(inDrop) {
			currentPosition = info.endPos;
		}

		if(info.stop) {
			stop();
			gameObject.layer = this.originalLayer;
			return;
		}

		Vector3 realPosition = screenPosition + (Vector3)info.delta;
		realPosition.z = targetDepth;

		Vector3 newPos = dragCamera.ScreenToWorldPoint(realPosition);
		transform.position = newPos;

		if(!this.baby && this.inDrop) {
			this.baby = true;
			this.dispatcher.selectArea(true, this.babyTransform);
		} else if(this.baby && !this.inDrop) {
			this.baby = false;
			this.dispatcher.selectArea(false, this.babyTransform);
		}
	}

	/// <summary>
	/// Ignores animations not listed in hiddenAnimations. At the last level, for example level 2 of
	/// three, the water stays disabled.
	/// </summary>
	protected void babyAnimationEnded(string animationName) {
		if(!System.Array.Exists(hiddenAnimations, x => x == animationName)) return;

		foreach(Renderer r in targetsHidden)
			r.enabled = true;

		this.water.enabled = currentLevel < waterLevels.Length - 1;
	}
}
