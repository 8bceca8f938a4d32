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

	public override void setup(ObjectOwnerCollection[] owners){
	}

	public override void save(ref Dictionary<string, string> dict){
		init ();
		for(int i=0; i<dressManager.dresses.Count; i++){
			ConnectedObject reff = dressManager.dresses [i].GetComponent<ConnectedObject> ();
			ObjectViewerInfo info = reff.connectedObject.GetComponent<ObjectViewerInfo> ();
			string indexc = info.index;
			dict [index + i] = indexc;
		}
		int n = dressManager.dresses.Count;
		while (dict.Remove (index + n))
			n++;
	}

	public override void load(Dictionary<string, string> dict){
		try{
			init ();
			foreach (KeyValuePair<string, string> kv in dict) {
				if (!kv.Key.StartsWith (index))
					continue;
				ConnectedPrefab print = collection.getElement (kv.Value).GetComponent<ConnectedPrefab> ();
				ObjectViewerInfo o = GetComponent<ObjectViewerInfo>();
				ConnectedObject g = print.gameObject.AddComponent<ConnectedObject>();
				g.connectedObject = print.gameObject;
				if (o != null) {
					o.selected = true;
				}
				dressManager.addDress (print, o);
			}
		}catch{
		}
	}

}
