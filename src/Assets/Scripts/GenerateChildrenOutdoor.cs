/*
 * Builds one outdoor baby when the object wakes. It instantiates the child prefab under this
 * transform and marks it outdoor in both its state and its environment. It then fills it from the
 * scene's baby data before initializing it. In Start, which runs after Awake, every
 * GenerateChildrenOperation on this object runs on the finished baby.
 */
using UnityEngine;

public class GenerateChildrenOutdoor : MonoBehaviour {
	
	public SwapScene scene;
	public Transform child;
	public GrowthManager growthManager;
	public Transform baseDresses;

	public string babyDataString = "baby";
	
	protected bool firstTimeInit = false;
	protected GUIInfo guiInfo;

	protected Transform baby;

	// Use this for initialization
	protected void Awake () {
		guiInfo = GetComponentInParent <GUIInfo> ();
		
		// Activate the bodies
		baby = Object.Instantiate (child);
		baby.parent = transform;
		baby.localPosition = Vector3.zero;
		baby.localRotation = Quaternion.identity;
		baby.localScale = Vector3.one;
		baby.gameObject.SetActive (true);
		
		CharacterGenerateChild generate = baby.GetComponent <CharacterGenerateChild> ();
		CharacterBase characterBase = baby.GetComponent <CharacterBase> ();
		// The state is read, changed and assigned back, so the outdoor flag only takes effect
		// through the setter; updateCollections then runs on the new state.
		CharacterBase.State state = characterBase.state;
		state.outdoor = true;
		characterBase.state = state;
		characterBase.updateCollections ();
		baby.GetComponent <Character>().environment = Character.Environment.Outdoor;

		// Generate the bodies
		generate.babyData = scene.data [babyDataString].data as BabyData;
		generate.initialize (baby.GetComponent <Character> ());

		if (growthManager != null) {
			// growthManager is optional and initialized only after the baby is built.
			growthManager.initialize ();
		}
	}
	
	protected void Start () {
		GenerateChildrenOperation[] cmps = GetComponents <GenerateChildrenOperation> ();
		foreach (GenerateChildrenOperation cmp in cmps) {
			cmp.operate ();
		}
	}	
}
