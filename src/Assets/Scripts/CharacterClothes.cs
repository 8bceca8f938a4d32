/*
 * A character's clothing is managed here. CharacterDress is one worn garment: it records the body
 * parts it hides and the dress slots it takes, finds its animated model, and can each frame snap
 * that model so a chosen point lines up with a bone. CharacterManageDresses keeps the worn list.
 * addDress loads a prefab, copies the character's animation clips into it, removes worn dresses
 * that share a slot, and attaches the new one. It then reapplies visibility through actuate and
 * saves the list of info indexes to scene data. Start runs lazily from hide, actuate and load
 * because dressingData and generateChild come from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// CharacterDress
/// 
/// 
/// 
/// </summary>
	
[RequireComponent(typeof(DropArea))]
[RequireComponent(typeof(AreaSelector))]
[RequireComponent(typeof(AreaActionDispatcher))]
public class CharacterDress : AreaActionBase {

	// info
	public CharacterManageDresses.BodyPart[] hideParts;
	/// <summary>
	/// addDress replaces any worn dress that shares at least one of these values.
	/// </summary>
	public CharacterManageDresses.DressPart[] dressParts;

	public bool follow;
	public bool followParent;
	/// <summary>
	/// Values of 0 or more are passed to hideHair in actuate; -1 leaves the hair alone.
	/// </summary>
	public int hideHairLayer = -1;

	public Transform model;
	public Transform position;
	public string positionReference = string.Empty;
	public string reference;
	public bool isPajama;
	public bool getChild;

	[HideInInspector]
	public Animation instance;
	[HideInInspector]
	public ObjectViewerInfo info;
			
	protected Transform refBone;
	protected CharacterManageDresses manager;

	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Use;
		}
	}

	public override bool alwaysEnable {
		get {
			return true;
		}
	}

	/// <summary>
	/// manager is set by fastSetup, so this works only after fastSetup or setupDress has run.
	/// </summary>
	public override void act() {
		this.manager.deleteDress(this);
	}

	protected void Awake() {
		// The component stays disabled until setupDress enables it for following dresses, so
		// LateUpdate never runs before refBone is resolved.
		this.enabled = false;

		if (this.model == null) {
			if (this.getChild) {
				this.model = transform.GetChild(0);
			} else {
				this.model = transform;
			}
		}

		// The name search includes inactive objects and this object itself, and it stops at the
		// first match.
		if (this.position == null && this.positionReference != string.Empty) {
			foreach (Transform t in GetComponentsInChildren<Transform>(true)) {
				if (t.name == this.positionReference) {
					this.position = t;
					break;
				}
			}
		}
	}
		
	/// <summary>
	/// Depth-first search. Find checks the direct children by name, and then each child subtree is
	/// searched in order. A node with no children returns null.
	/// </summary>
	protected Transform find(Transform parent, string name) {

		if (parent.childCount == 0) {
			return null;
		}

		Transform t = parent.Find(name);

		if (t != null) {
			return t;
		}

		foreach (Transform ct in parent) {
			t = this.find(ct, name);

			if (t != null) { 
				return t;
			}
		}

		return null;
	}

	public Transform find(string name) {
		return this.find(instance.transform, name);
	}

	/// <summary>
	/// Only wires the manager and the selector target. Start uses it for dresses already in the
	/// list, without the model and bone work.
	/// </summary>
	public void fastSetup(CharacterManageDresses _manager) {
		this.manager = _manager;
		GetComponent<AreaSelector>().target = transform;
	}

	/// <summary>
	/// Resolves the Animation on the model or below it, and sets refBone to the character root when
	/// reference is empty or to the named bone under BabyRig. It then registers the model with the
	/// character. refBone stays null when follow is false.
	/// </summary>
	public void setupDress(Character character, CharacterManageDresses _manager) {
		this.instance = this.model.GetComponent<Animation>();

		if (this.instance == null) {
			this.instance = this.model.GetComponentInChildren<Animation>();
		}

		this.fastSetup(_manager);

		Transform baby = character.GetComponentInChildren<BabyRig>().transform;

		if (this.follow) {
			if (this.reference == string.Empty) {
				this.refBone = character.transform;
			} else {
				this.refBone = this.find(baby, this.reference);
			}
		}

		character.addModel(this.instance, true);
		if (this.followParent) {
			this.instance.transform.parent = character.transform;
		}

		// LateUpdate runs only for dresses that follow.
		this.enabled = this.follow;
	}

	protected void LateUpdate() {
		if (!this.follow || this.instance == null) {
			return;
		}

		// The local transform is reset every frame before the correction, so offsets are computed
		// from a clean pose and do not pile up.
		this.instance.transform.localPosition = Vector3.zero;
		this.instance.transform.localRotation = Quaternion.identity;
		this.instance.transform.localScale = Vector3.one;

		// Moves the instance by the gap between the position point and the bone, so the point
		// lands on the bone.
		this.instance.transform.position -= this.position.position - this.refBone.position;

		// This rotation carries the point's orientation onto the bone's orientation. Turning about
		// the point keeps it on the bone while the instance is aligned.
		Quaternion r = this.refBone.rotation * Quaternion.Inverse(this.position.rotation);

		float angle = 0;
		Vector3 axis = Vector3.zero;

		r.ToAngleAxis(out angle, out axis);
		this.instance.transform.RotateAround(this.position.position, axis, angle);
	}
}

/// <summary>
/// 
/// CharacterHideWithLayer
/// 
/// 
/// 
/// </summary>

public class CharacterHideWithLayer : MonoBehaviour {

	public int layer;
	protected Renderer[] renderers;

	/// <summary>
	/// Renderers, inactive ones included, are collected once and cached.
	/// </summary>
	protected void initialize() {
		if (this.renderers != null) {
			return;
		}

		this.renderers = GetComponentsInChildren<Renderer>(true);
	}

	/// <summary>
	/// Disables every cached renderer only when l equals this object's layer. Nothing here enables
	/// them again.
	/// </summary>
	protected void hideWithLayer(int l) {

		this.initialize();

		if (l == this.layer) {
			foreach (Renderer r in this.renderers) {
				r.enabled = false;
			}
		}
	}
}

/// <summary>
/// 
/// CharacterManageDresses
/// 
/// 
/// 
/// </summary>

[RequireComponent(typeof(DropAreaCollection))]
public class CharacterManageDresses : CharacterModifier {

	/// <summary>
	/// actuate uses these integer values as indexes into parts, so parts must follow this order,
	/// with Diaper at 0 and Legs at 7.
	/// </summary>
	public enum BodyPart {
		Diaper,
		Upper,
		Lower,
		Feet,
		Trunk,
		Arms,
		Hips,
		Legs
	}

	public enum DressPart {
		Trunk,
		Legs,
		Feet,
		Hat,
		Socks,
		Bib
	}

	/// <summary>
	/// Held in scene data under dressingDataString. It stores the info index of each worn dress, in
	/// list order.
	/// </summary>
	public class DressingData : BaseData {
		public string[] dresses = new string[0];

		protected override void dataStream() {
			this.dataStringArray(ref this.dresses, "dresses", true);
		}

		public void reset() {
			this.dresses = new string[0];
		}
	}

	public List<CharacterDress> dresses = new List<CharacterDress>();

	public string dressingDataString = "dressed";

	public bool withPajama {
		get {
			foreach(CharacterDress cd in this.dresses) {
				if (cd.isPajama) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// parts are the body renderers that dresses can hide. hidedParts are switched off while hide
	/// is true.
	/// </summary>
	public Renderer[] parts;
	public Renderer[] hidedParts;

	public bool hideHair;

	public Character child;

	public System.Action changedDresses;

	public bool locked;

	protected bool rescan;
	protected bool isHide;
	protected ObjectOwnerDresses owner;
	protected SwapScene scene;

	protected DressingData dressingData;

	protected Animation babyAnimation;

	protected CharacterGenerateChild generateChild;

	protected bool started;

	/// <summary>
	/// Setting true disables every dress renderer, enables all parts, disables hidedParts and shows
	/// the hair. Setting false enables the dress renderers again and lets actuate recompute which
	/// parts stay visible. Start is called first because generateChild comes from it.
	/// </summary>
	public bool hide {
		get {
			return this.isHide;
		}

		set {
			this.Start();

			this.isHide = value;
			foreach (CharacterDress cd in this.dresses) {
				foreach (Renderer r in cd.GetComponentsInChildren<Renderer>()) {
					r.enabled = !value;
				}
			}

			if (value) {
				foreach(Renderer pr in this.parts) {
					FollowEnabling fe = pr.GetComponent<FollowEnabling>();
					if (fe != null) {
						fe.enabled = true;
					}
					pr.enabled = true;
				}

				foreach(Renderer pr in this.hidedParts) {
					FollowEnabling fe = pr.GetComponent<FollowEnabling>();
					if (fe != null) {
						fe.enabled = false;
					}
					pr.enabled = false;
				}

				this.Start();
				this.generateChild.showHair(true);
			} else {
				this.actuate();        
			}

		}
	}

	/// <summary>
	/// The started guard makes this safe to call repeatedly from hide, actuate and load, even
	/// before the engine calls it.
	/// </summary>
	protected void Start() {
		if (this.started) {
			return;
		}

		this.started = true;
		this.owner = GetComponent<ObjectOwnerDresses>();
		this.generateChild = this.child.GetComponent<CharacterGenerateChild>();
		this.scene = SwapScene.GetScene(transform);
		this.dressingData = this.scene.data[this.dressingDataString].data as DressingData;

		foreach (CharacterDress cd in this.dresses) {
			cd.fastSetup(this);
		}
	}
			
	public override void initialize(Character character) {
		if (!enabled) {
			return;
		}

		// This Animation is the clip source that addDress copies into each new dress.
		this.babyAnimation = character.GetComponentInChildren<RouteStopAnimation>().GetComponent<Animation>();
			
		this.actuate();
	}

	/// <summary>
	/// When hidden, it reapplies hide. Otherwise it enables all parts and the hair, then each dress
	/// disables the parts in its hideParts and may hide one hair layer. Parts are turned on before
	/// they are turned off, so a part hidden by any dress stays off. Sets rescan so the area rescan
	/// happens later, in LateUpdate.
	/// </summary>
	public void actuate() {

		this.Start();

		if (this.isHide) {
			this.hide = true;
		} else {
			foreach(Renderer pr in this.parts) {
				FollowEnabling fe = pr.GetComponent<FollowEnabling>();
				if (fe != null) {
					fe.enabled = true;
				}
				pr.enabled = true;
			}

			this.generateChild.showHair(true);

			foreach(CharacterDress cd in this.dresses) {
				// Enum values are tested in order against hideParts, and break stops at the first
				// match for each value.
				foreach(int i in System.Enum.GetValues(typeof(BodyPart))) {
					foreach(BodyPart bp in cd.hideParts) {
						if ((int)bp == i) {
							FollowEnabling fe = this.parts[i].GetComponent<FollowEnabling>();
							if (fe != null) {
								fe.enabled = false;
							}
							this.parts[i].enabled = false;
							break;
						}
					}
				}

				if (cd.hideHairLayer >= 0) {
					this.generateChild.hideHair(cd.hideHairLayer);
				}
			}
		}

		this.rescan = true;
	}

	/// <summary>
	/// Because rescans are deferred here, several actuate calls in one frame lead to one rescan.
	/// </summary>
	protected void LateUpdate() {
		if (!this.rescan) {
			return;
		}

		GetComponent<DropAreaCollection>().rescanAreas();
		SendMessageUpwards("rescanAllAreas");
			
		this.rescan = false;
	}

	/// <summary>
	/// Maps infos by index, where a later duplicate overwrites an earlier one. It then re-adds the
	/// saved dresses in saved order and skips unknown indexes. The outdoor overload below does the
	/// same for a different child type.
	/// </summary>
	public void load(ObjectViewerInfo[] infos, GenerateChildren child) {

		this.Start();

		Dictionary<string, ObjectViewerInfo> dic = new Dictionary<string, ObjectViewerInfo>();

		foreach (ObjectViewerInfo ovi in infos) {
			dic[ovi.index] = ovi;
		}
			
		foreach (string i in this.dressingData.dresses) {
			if (dic.ContainsKey(i)) {
				Dress.addElement(dic[i].GetComponent<ConnectedPrefab>(), child, false);
			}
		}
	}

	public void load(ObjectViewerInfo[] infos, GenerateChildrenOutdoor child) {

		this.Start();

		Dictionary<string, ObjectViewerInfo> dic = new Dictionary<string, ObjectViewerInfo>();

		foreach (ObjectViewerInfo ovi in infos) {
			dic[ovi.index] = ovi;
		}

		foreach (string i in this.dressingData.dresses) {
			if (dic.ContainsKey(i)) {
				Dress.addElement(dic[i].GetComponent<ConnectedPrefab>(), child, false);
			}
		}
	}

	/// <summary>
	/// Each dress must have info set, which addDress does before it calls this.
	/// </summary>
	public void save() {
		List<string> dressIndexes = new List<string>();

		foreach (CharacterDress cd in this.dresses) {
			dressIndexes.Add(cd.info.index);
		}

		this.dressingData.dresses = dressIndexes.ToArray();
		this.dressingData.change();
	}

	public void addDress(ConnectedPrefab dressObject, ObjectViewerInfo info) {
		// info from dress
		string path = dressObject.prefabName;

		// load dress
		GameObject dressInstance = Instantiate(Resources.Load(path)) as GameObject;

		// add animations
		CharacterDress cd = dressInstance.GetComponent<CharacterDress>();

		// Every clip of the character's Animation is added under the same name, and the default
		// clip is copied, so the dress can play the same animation names.
		foreach (Animation a in dressInstance.GetComponentsInChildren<Animation>()) {
			foreach (AnimationState s in this.babyAnimation) {
				a.AddClip(s.clip, s.name);
			}
			a.clip = this.babyAnimation.clip;
		}

		// select dresses to keep
		List<CharacterDress> keeps = new List<CharacterDress>();

		// A copy is iterated because fastDeleteDress removes from this.dresses. For example, a new
		// dress on Trunk and Legs removes a worn Legs dress but keeps a worn Hat.
		foreach (CharacterDress cdg in new List<CharacterDress>(this.dresses)) {
			bool delete = false;

			foreach (DressPart dp in cdg.dressParts) {
				foreach (DressPart ndp in cd.dressParts) {
					if (dp == ndp) {
						delete = true;
						break;
					}
				}
				if (delete) {
					break;
				}
			}

			if (!delete) {
				keeps.Add(cdg);
			} else {
				this.fastDeleteDress(cdg);
			}
		}

		// connect instance
		dressInstance.transform.parent = this.child.transform;
		// The instance is zeroed under the child so setupDress and following start from the
		// child's origin.
		dressInstance.transform.localPosition = Vector3.zero;
		dressInstance.transform.localRotation = Quaternion.identity;
		dressInstance.transform.localScale = Vector3.one;

		cd.setupDress(this.child, this);

		// add ConnectedObject
		ConnectedObject co = dressInstance.AddComponent<ConnectedObject>();
		co.connectedObject = dressObject.gameObject;
		co.selected(true);

		// keep dresses
		this.dresses = keeps;

		// add info
		cd.info = info;

		// add dress
		this.dresses.Add(cd);

		// act
		this.actuate();

		// set scene
		if (this.scene == null) {
			this.scene = SwapScene.GetScene(transform);
		}

		// add actions
		SendMessage("setupAreaActions", SendMessageOptions.DontRequireReceiver);
		SendMessageUpwards("updateSync");

		// save
		this.save();

		// call action
		StartCoroutine(this.doChangeDresses());
	}

	/// <summary>
	/// The callback fires one frame later, after Destroy calls made on replaced dresses during this
	/// frame have taken effect.
	/// </summary>
	protected IEnumerator doChangeDresses() {
		yield return null;

		if (this.changedDresses != null) {
			this.changedDresses();
		}
	}

	/// <summary>
	/// Only unselects, unregisters and destroys the dress. Callers must follow with endDeleting so
	/// visibility, notifications and the save are updated.
	/// </summary>
	protected void fastDeleteDress(CharacterDress dress) {
		ConnectedObject co = dress.GetComponent<ConnectedObject>();

		if (co != null) {
			co.unselected();
		}

		this.dresses.Remove(dress);

		Animation a = dress.GetComponent<Animation>();

		if (a == null) {
			a = dress.GetComponentInChildren<Animation>();
		}

		this.child.removeModel(a);
		GameObject.Destroy(dress.gameObject);
	}

	public void deleteDress(CharacterDress dress) {

		this.fastDeleteDress(dress);
		this.endDeleting();
	}

	/// <summary>
	/// A copy is iterated because each delete removes from this.dresses.
	/// </summary>
	public void deleteAllDresses() {
		foreach (CharacterDress dress in new List<CharacterDress>(this.dresses)) {
			this.fastDeleteDress(dress);
		}

		this.endDeleting();
	}

	/// <summary>
	/// Unlike addDress, the changedDresses callback here fires at once, before the save.
	/// </summary>
	public void endDeleting() {

		this.actuate();

		if (this.scene == null) {
			this.scene = SwapScene.GetScene(transform);
		}

		SendMessage("setupAreaActions", SendMessageOptions.DontRequireReceiver);
		SendMessageUpwards("updateGUIInfo");

		if (this.changedDresses != null) {
			this.changedDresses();
		}

		// save
		this.save();
	}
}
