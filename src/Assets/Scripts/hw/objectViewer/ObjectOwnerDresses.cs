/*
 * Owner that saves the dresses of a CharacterManageDresses on the same object instead of one owned
 * element. Each dress is stored under its index followed by its list position, and loading adds
 * every dress whose key starts with index.
 */
using UnityEngine;
using System.Collections.Generic;


public class ObjectOwnerDresses : ObjectOwner {

	protected CharacterManageDresses dressManager;

	protected bool initialized = false;
	protected void init(){
		if (initialized)
			return;
		initialized = true;
		dressManager = GetComponent<CharacterManageDresses> ();
	}

	/// <summary>
	/// Left empty, so this owner needs no SlotPositioning.
	/// </summary>
	public override void setup(ObjectOwnerCollection[] owners){
	}

	public override void save(ref Dictionary<string, string> dict){
		init ();
		for(int i=0; i<dressManager.dresses.Count; i++){
			ConnectedObject connected = dressManager.dresses [i].GetComponent<ConnectedObject> ();
			ObjectViewerInfo info = connected.connectedObject.GetComponent<ObjectViewerInfo> ();
			dict [index + i] = info.index;
		}
		// Removes stale keys left by a longer earlier list, stopping at the first gap: with 2
		// dresses now and 4 saved before, index2 and index3 are removed.
		int n = dressManager.dresses.Count;
		while (dict.Remove (index + n))
			n++;
	}

	public override void load(Dictionary<string, string> dict){
		// An exception stops loading at that entry; dresses added before it stay.
		try{
			init ();
			foreach (KeyValuePair<string, string> kv in dict) {
				// The prefix test also matches the bare index key and keys of owners whose index
				// begins with this one.
				if (!kv.Key.StartsWith (index))
					continue;
				ConnectedPrefab prefab = collection.getElement (kv.Value).GetComponent<ConnectedPrefab> ();
				ObjectViewerInfo o = GetComponent<ObjectViewerInfo>();
				ConnectedObject g = prefab.gameObject.AddComponent<ConnectedObject>();
				g.connectedObject = prefab.gameObject;
				if (o != null) {
					o.selected = true;
				}
				dressManager.addDress (prefab, o);
			}
		}catch{
		}
	}

}
