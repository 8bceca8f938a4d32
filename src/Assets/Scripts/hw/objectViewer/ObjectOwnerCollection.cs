/*
 * Finds the ObjectOwner components of its cathegory under itself and its extra elements, once. It
 * hands each owner this collection, then forwards save and load to them in the order found. A set
 * collection overrides each owner's collection before every save or load.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectOwnerCollection : MonoBehaviour {

	public Transform[] extraElements;

	public ObjectCollection collection;

	protected List<ObjectOwner> owners = new List<ObjectOwner>();

	public ObjectViewerInfo.Cathegory cathegory;

	protected bool initialized = false;
	/// <summary>
	/// An owner reached twice, such as one under an extra element that is also a child, is set up
	/// and added twice.
	/// </summary>
	public void setup(){
		if (initialized) {
			return;
		}
		foreach (ObjectOwner o in GetComponentsInChildren<ObjectOwner>(true)) {
			if (cathegory == o.cathegory) {
				o.setup (new ObjectOwnerCollection[]{this});
				owners.Add (o);
			}
		}
		foreach (Transform t in extraElements) {
			foreach (ObjectOwner o in t.GetComponentsInChildren<ObjectOwner>(true)) {
				if (cathegory == o.cathegory) {
					o.setup (new ObjectOwnerCollection[]{this});
					owners.Add (o);
				}
			}
		}
		initialized = true;
	}

	public void save(ref Dictionary<string, string> dict){
		setup ();
		foreach (ObjectOwner o in owners) {
			if(collection != null){
				o.collection = collection;
			}
			o.save (ref dict);
		}
	}

	public void load(Dictionary<string, string> dict){
		setup ();
		foreach (ObjectOwner o in owners) {
			if(collection != null){
				o.collection = collection;
			}
			o.load (dict);
		}
	}


}
