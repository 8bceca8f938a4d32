/*
 * Queues a list of animations on the character once, either at initialize if the component is
 * enabled or on any later enable. ColliderCreator adds a sphere collider, and optionally a drop
 * area, to the first child with a given name. FollowEnabling copies its own enabled state onto a
 * set of renderers, and CharacterManageDresses toggles it together with the parts.
 */
using UnityEngine;

/// <summary>
/// 
/// CharacterSetupStack
/// 
/// 
/// </summary>
public class CharacterSetupStack : CharacterModifier {

	public string[] animations;
	public bool substitute;
	public bool onlyTutorial;

	protected Character character;
	public float blendTime = -1f;

	public string gameDataString = "game";

	public override void initialize (Character _character) {
		this.character = _character;

		if (enabled) {
			this.enable();
		}
	}

	void OnEnable () {

		if (this.character) {
			this.enable();
		}
	}

	private void enable() {

		// When the tutorial is off, it returns before disabling itself, so the component stays
		// enabled.
		if (this.onlyTutorial) {
			SwapScene scene = SwapScene.GetScene(transform);
			GameData gamedata = scene.data[this.gameDataString].data as GameData;

			if (!gamedata.withTutorial) {
				return;
			}
		}

		if (this.substitute) {
			this.character.resetAnimations(false);
		}

		// With substitute, the queue is cleared and only the first animation blends in 0. For
		// example, [a, b] queues a with 0 and b with blendTime.
		bool s = this.substitute;

		foreach (string a in this.animations) {
			this.character.appendAnimation(a, s ? 0 : this.blendTime, 0f, false); 

			s = false;
		}

		this.enabled = false;
	}
}

/// <summary>
/// ColliderCreator
/// 
/// Create sphere collider on the named child on awake
/// 
/// </summary>
public class ColliderCreator : MonoBehaviour {

	public string creatorName;

	public Vector3 center = Vector3.zero;
	public float radius = 0.5f;

	public bool withDropAreaCollection;
	public InputHighlighterButton.DraggingType[] dropAreaTypes;
	public SlotObject.Property[] dropAreaSlotProperties;

	/// <summary>
	/// Matches inactive objects too and stops at the first match. rescanAreas is sent even when
	/// nothing matched.
	/// </summary>
	protected void Awake() {
		// find subobject with creator name
		foreach (Transform t in GetComponentsInChildren<Transform>(true)) {
			if (t.name == this.creatorName) {
				// add SphereCollider
				SphereCollider col = t.gameObject.AddComponent<SphereCollider>();
				col.center = this.center;
				col.radius = this.radius;

				// add DropAreaCollider
				if (this.withDropAreaCollection) {
					DropAreaCollider areaCollider = t.gameObject.AddComponent<DropAreaCollider>();
					areaCollider.types = this.dropAreaTypes;
					areaCollider.slotProperties = this.dropAreaSlotProperties;
				}
				break;
			}
		}

		SendMessageUpwards("rescanAreas", SendMessageOptions.DontRequireReceiver);
	}

}

/// <summary>
/// 
/// FollowEnabling
/// 
/// </summary>
public class FollowEnabling : MonoBehaviour {

	public Renderer[] behaviours;

	void OnEnable() {
		foreach (Renderer br in this.behaviours) {
			br.enabled = true;
		} 
	}

	void OnDisable() {
		foreach (Renderer br in this.behaviours) {
			br.enabled = false;
		} 
	}
}
