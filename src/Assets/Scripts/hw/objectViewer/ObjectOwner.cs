/*
 * Slot that owns one ObjectViewerInfo and saves it under its own index key. Loading looks the
 * saved value up in collection and places that object through SlotPositioning.
 */
using UnityEngine;

using System.Collections.Generic;

public class ObjectOwner : MonoBehaviour {

	public string index;
	public ObjectViewerInfo owned;

	public ObjectCollection collection;

	public ObjectViewerInfo.Cathegory cathegory;

	public virtual void setup(ObjectOwnerCollection[] owners){
		SlotPositioning sp = GetComponent<SlotPositioning> ();
		sp.owners = owners;
	}

	public virtual void save(ref Dictionary<string, string> dict){
		if (owned != null) {
			dict [index] = owned.index;
		} else {
			dict.Remove (index);
		}
	}

	public virtual void load(Dictionary<string, string> dict){
		// A missing key, an unknown index or an unset collection is swallowed and leaves owned
		// unchanged.
		try{
			ObjectViewerInfo element = collection.getElement (dict [index]);
			GetComponent<SlotPositioning> ().addObject (element.GetComponent<ConnectedPrefab> ());			
			owned = element;
		}catch{
		}
	}
}
