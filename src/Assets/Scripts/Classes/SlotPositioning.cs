/*
 * Drop slot that shows a preview of the viewer's central object while a drag hovers over it, and
 * places a real instance when the drop acts. partialAct builds or reuses the preview through
 * updateObject, or destroys it through removeObjectFast. act calls addObject, which clears any
 * placed object and then places and links a new one, notifying receivers and updating ownership.
 * currentObject is whatever instance is shown; currentRealObject is set only for a placed one. act
 * and partialAct do nothing unless automatic is set; doAct and doPartialAct are public and virtual
 * and skip that check. Awake resolves the colliders, scene and roomData that later calls depend
 * on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using HedgehogTeam.EasyTouch;

[RequireComponent(typeof(AreaSelector))]
[RequireComponent(typeof(DropAreaCollider))]
public class SlotPositioning : AreaActionBase
{
	public bool automatic = true;
	public ObjectViewer viewer;
	public ButtonDragInput button;
	public BarDragInfo bar;
	public SlotPositioning[] otherSlots;
	public bool playAnimation;
	public DropArea parentArea;
	public string roomDataString = "room";
	public AudioSource positioning, removing;
	public InputHighlighterButton.DraggingType slot = InputHighlighterButton.DraggingType.SlotRoom;
	public bool withCollider = true;

	/// <summary>
	/// -1 keeps the original layers; any value of 0 or more is applied to every transform under the
	/// shown object.
	/// </summary>
	public int newLayer = -1;

	[HideInInspector]
	public AreaSelector area;
	[HideInInspector]
	public bool withObject;
	[HideInInspector]
	public Paperelle paperelle;
	public GameObject[] objectsToHide;

	public GameObject[] extraReceivers;

	public ObjectOwnerCollection[] owners;

	protected DropArea mainCollider, secondaryCollider;
	protected Transform currentObject, currentRealObject;
	protected string currentObjectName = string.Empty;
	protected SwapScene scene;
	protected ObjectOwner owner;
	protected int counter;
	protected RoomData roomData;

	protected void Awake()
	{
		if(withCollider)
			mainCollider = GetComponent<DropAreaCollider>();
		// Only direct children are searched; the first DropArea found is kept, and the result is
		// null if none has one.
		foreach(Transform tr in transform)
		{
			secondaryCollider = tr.GetComponent<DropArea>();
			if(secondaryCollider != null)
				break;
		}
		area = GetComponent<AreaSelector>();

		owner = GetComponent<ObjectOwner>();
		scene = SwapScene.GetScene(transform) ?? SwapScene.GetScene(null);
		// Cached here; removeObject instead reads the field again and creates a RoomData when it
		// is empty.
		roomData = scene.data[roomDataString].data as RoomData;
	}

	public void selected(bool s, bool fast = false)
	{
		// Other slots are called with fast set to true, so the update goes only one level deep and
		// cannot come back here.
		if(!fast)
		{
			foreach(var slot in otherSlots)
				slot.selected(s, true);
		}
		if(withCollider)
			mainCollider.enabled = !s;
		if(secondaryCollider != null)
			secondaryCollider.enabled = currentObject != null;
	}

	public override InputHighlighterButton.DraggingType type
	{
		get { return slot; }
	}

	protected void changeObjects(bool remove = true)
	{
		foreach(var obj in objectsToHide)
			obj.SetActive(!remove);
	}

	protected void updateObject(bool highlight, ConnectedPrefab connected = null)
	{
		List<BoxCollider> list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		var c = connected ?? list[viewer.centralObject].GetComponent<ConnectedPrefab>();
		string n = c.prefabName;
		// An empty prefabName falls back to the object's name; when the name matches the shown
		// one, the existing instance is reused instead of creating another.
		if(n == string.Empty)
			n = c.name;
		if(n != currentObjectName)
		{
			currentObjectName = n;
			var go = c.getPrefab();
			currentObject = go.transform;
			go.SetActive(true);
			area.target = currentObject;
			scene.destroyer.cleanMemory();
		}
		currentObject.parent = transform;
		currentObject.localPosition = Vector3.zero;
		currentObject.localRotation = Quaternion.identity;
		currentObject.localScale = Vector3.one;
		changeObjects();
		if(paperelle != null)
		{
			var p = currentObject.GetComponent<Paperella>();
			p.paperelle = paperelle;
		}
		if(newLayer >= 0)
		{
			foreach(var tr in currentObject.GetComponentsInChildren<Transform>())
				tr.gameObject.layer = newLayer;
		}
		area.selectArea(highlight);
	}

	public void addObject(ConnectedPrefab connected = null)
	{
		// Clears any object already placed first; the positioning sound is skipped while
		// roomData.loadingOwners is true.
		removeObject();
		if(positioning && !roomData.loadingOwners)
			positioning.Play();

		List<BoxCollider> list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		var c = connected ?? list[viewer.centralObject].GetComponent<ConnectedPrefab>();
		// Receives connected rather than c, but resolves the same object when connected is null.
		updateObject(false, connected);
		// removeObjectFast follows this link back to the source to clear its ObjectViewerInfo
		// selection.
		var connObj = currentObject.gameObject.AddComponent<ConnectedObject>();
		connObj.connectedObject = c.gameObject;
		currentObject.gameObject.BroadcastMessage("instantiated", SendMessageOptions.DontRequireReceiver);
		foreach(var extra in extraReceivers)
			extra.BroadcastMessage("objectAdded", currentObject, SendMessageOptions.DontRequireReceiver);
		var obj = c.GetComponent<ObjectViewerInfo>();
		if(obj != null)
		{
			// Runs after updateObject, so this layer overrides newLayer.
			if(obj.layer >= 0)
			{
				foreach(var tr in currentObject.GetComponentsInChildren<Transform>())
					tr.gameObject.layer = obj.layer;
			}
			obj.addObject();
			if(obj.objective != null && obj.objective.current)
				obj.objective.done = true;
		}
		if(button != null)
			button.unselect();
		if(bar != null)
			bar.setActiveButton(null);
		if(parentArea)
			parentArea.rescan();
		if(playAnimation)
		{
			var anim = currentObject.GetComponent<Animation>();
			if(anim != null)
				anim.Play();
		}
		SendMessageUpwards("rescanInputStack");

		// Turns off the main collider here and in otherSlots while the slot is filled.
		selected(true);

		if(owner != null)
		{
			var info = c.GetComponent<ObjectViewerInfo>();
			owner.owned = info;
			if(owners.Length > 0)
				roomData.changedOwners(owners);
		}
		changeObjects();
		currentRealObject = currentObject;
	}

	public override void act()
	{
		if(automatic)
			doAct();
	}
	public virtual void doAct()
	{
		addObject();
	}
	public override void partialAct(bool highlight)
	{
		if(automatic)
			doPartialAct(highlight);
	}
	public virtual void doPartialAct(bool highlight)
	{
		if(!highlight)
			removeObjectFast();
		else
			updateObject(highlight);
	}

	public void removeObject()
	{
		// Returns when nothing is placed; a preview that was never placed is cleared only by
		// removeObjectFast.
		if(currentRealObject == null)
			return;

		withObject = false;

		if(removing)
			removing.Play();
		currentRealObject.gameObject.BroadcastMessage("deleted", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("deleted", SendMessageOptions.DontRequireReceiver);
		var connObj = currentObject != null ? currentObject.GetComponent<ConnectedObject>() : null;
		var obj = connObj != null ? connObj.GetComponent<ObjectViewerInfo>() : null;
		if(obj != null)
			obj.removeObject();
		removeObjectFast();
		// Turns the main colliders back on so the slot accepts drops again.
		selected(false);

		if(owner != null)
		{
			owner.owned = null;
			var field = scene.data[roomDataString];
			if(field.data == null)
				field.data = new RoomData();
			var data = field.data as RoomData;
			if(owners.Length > 0)
				data.changedOwners(owners);
		}
		scene.destroyer.cleanMemory();

		currentRealObject = currentObject = null;
		changeObjects(false);
	}
	/// <summary>
	/// Clears the area target, deselects the source's ObjectViewerInfo, resets the name so the next
	/// updateObject creates a new instance, and destroys the shown object without touching
	/// ownership.
	/// </summary>
	protected void removeObjectFast()
	{
		// forcing enable
		enabled = true;
		area.target = null;
		var connObj = currentObject != null ? currentObject.GetComponent<ConnectedObject>() : null;
		if(connObj != null)
		{
			var obj = connObj.connectedObject.GetComponent<ObjectViewerInfo>();
			if(obj != null)
				obj.selected = false;
		}
		currentObjectName = string.Empty;
		if(currentObject != null)
			Destroy(currentObject.gameObject);
		currentObject = null;
		changeObjects(false);
	}
}
