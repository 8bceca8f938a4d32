/*
 * Lazily builds a lookup from index string to ObjectViewerInfo of the matching cathegory,
 * searching this object's children and each extra element's children, inactive ones included.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class ObjectCollection : MonoBehaviour {

	public ObjectViewerInfo.Cathegory cathegory;
	public Transform[] extraElements;

	protected Dictionary<string, ObjectViewerInfo> objects;

	protected bool initialized = false;
	public void setup(){
		if (initialized) {
			return;
		}
		List<ObjectViewerInfo> all = new List<ObjectViewerInfo> ();
		foreach (ObjectViewerInfo o in GetComponentsInChildren<ObjectViewerInfo>(true)) {
			if (cathegory == o.cathegory) {
				all.Add (o);
			}
		}
		foreach (Transform t in extraElements) {
			foreach (ObjectViewerInfo o in t.GetComponentsInChildren<ObjectViewerInfo>(true)) {
				if (cathegory == o.cathegory) {
					all.Add (o);
				}
			}
		}
		// Two infos with the same index make ToDictionary throw, so indexes within a cathegory
		// must be unique.
		objects = all.ToDictionary (i => i.index, i => i);
		initialized = true;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown index.
	/// </summary>
	public ObjectViewerInfo getElement(string index){
		setup ();
		return objects [index];
	}
}
